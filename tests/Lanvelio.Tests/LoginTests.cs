/*
 * Tests the login page. It checks which host and login the page starts with, what happens on
 * sign-in online, a wrong password, an address that is not absolute and an offline sign-in after
 * logout. It also checks the eye that shows or hides the password. Each test reads the page's
 * entries in order (host, user, password), taps through the phone, and waits for pages and alerts.
 */
using Lanvelio.Services.Galvano;
using Lanvelio.Tests.Support;
using Lanvelio.ViewModels;
using Lanvelio.ViewModels.Base;
using Lanvelio.Views;
using Xamarin.Forms;
using Xunit;

namespace Lanvelio.Tests
{
    public class LoginTests : AppTest
    {
        [Fact]
        public void StartShowsLoginWithTheLastHostAndItsSavedLogin()
        {
            // The credentials are saved before the app starts. Wait() blocks because the test
            // method is not async.
            ViewModelLocator.Resolve<GalvanoService>().SaveCredentials("http://127.0.0.1:8123", "mrossi", "segreta").Wait();

            StartApp();
            var login = WaitForPage<LoginView>();
            var entries = Find<Entry>(login);

            // The test waits for the password, then checks the host and user, which it expects to
            // be set by that time.
            WaitUntil(() => entries[2].Text == "segreta", "the saved password");
            Assert.Equal("http://127.0.0.1:8123", entries[0].Text);
            Assert.Equal("mrossi", entries[1].Text);
            // The Log holds the "page:" lines Phone writes each time a new page comes on top.
            Assert.Contains("page: LoginView", Log.ToString());
        }

        [Fact]
        public void StartWithNothingSavedShowsTheDefaultHost()
        {
            StartApp();
            var entries = Find<Entry>(WaitForPage<LoginView>());

            WaitUntil(() => entries[0].Text != null, "the host");
            Assert.Equal("https://www.carehost.example", entries[0].Text);
        }

        [Fact]
        public void SignInOnlineSavesTheLoginAndOpensApplications()
        {
            SignIn();

            var galvano = ViewModelLocator.Resolve<GalvanoService>();
            // The host and the login are both stored under the server's URL.
            Assert.Equal(Server.Url, galvano.GetHost().Result);
            Assert.Equal(User, galvano.GetCredentials(Server.Url).Result.UserName);
            Assert.Equal(Password, galvano.GetCredentials(Server.Url).Result.Password);
        }

        [Fact]
        public void WrongPasswordIsRefusedAndEmptied()
        {
            StartApp();
            TypeLogin(Server.Url, User, "sbagliata");

            var alert = WaitForAlert("Username o password incorretti.");
            Assert.Equal("Login fallito", alert.Title);
            var login = WaitForPage<LoginView>();
            // After the refusal, the password entry (the last entry) is set back to an empty
            // string.
            WaitUntil(() => Find<Entry>(login).Last().Text == string.Empty, "the password to be emptied");
        }

        [Fact]
        public void AddressThatIsNotAbsoluteIsRefusedBeforeSending()
        {
            StartApp();
            // "carehost" has no scheme, so it is not an absolute address. It is refused before
            // anything is sent.
            TypeLogin("carehost", User, Password);

            WaitForAlert("Indirizzo non valido.");
            // App.Url never takes the refused address, and the login page stays on top.
            Assert.NotEqual("carehost", App.Url);
            Assert.IsType<LoginView>(Phone.TopPage);
        }

        [Fact]
        public void AfterLogoutOfflineSignInTakesOnlyTheSavedLoginAndCachedApplications()
        {
            var applications = SignIn();
            Tap(applications.ToolbarItems.First(t => t.Text == "Logout"));
            WaitForPage<LoginView>();
            // The test goes offline only after logout, so the next sign-ins are checked only
            // against what was saved.
            Network("None");

            // A different password is refused offline too, because it does not match the saved
            // login.
            TypeLogin(Server.Url, User, "altra");
            WaitForAlert("Username o password incorretti.");
            TypeLogin(Server.Url, User, Password);
            var adi = Find<Frame>(WaitForPage<ApplicationsView>()).First();
            WaitUntil(() => adi.IsVisible, "the ADI button from the cache");
        }

        [Fact]
        public void EyeShowsAndHidesThePassword()
        {
            StartApp();
            var login = WaitForPage<LoginView>();
            var password = Find<Entry>(login).Last();
            // The eye is found as the only StackLayout on the page with a gesture recognizer.
            var eye = Find<StackLayout>(login).Single(s => s.GestureRecognizers.Count > 0);
            var picture = Find<Image>(eye).Single();

            Assert.True(password.IsPassword);
            Tap((TapGestureRecognizer)eye.GestureRecognizers[0]);
            WaitUntil(() => !password.IsPassword, "the password to show");
            // Each tap switches the icon: showpasswordon.png when the password shows,
            // showpasswordoff.png when it is hidden.
            Assert.Equal("showpasswordon.png", ((FileImageSource)picture.Source).File);
            Tap((TapGestureRecognizer)eye.GestureRecognizers[0]);
            WaitUntil(() => password.IsPassword, "the password to hide");
            Assert.Equal("showpasswordoff.png", ((FileImageSource)picture.Source).File);
        }
    }
}
