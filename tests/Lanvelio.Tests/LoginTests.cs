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
            ViewModelLocator.Resolve<GalvanoService>().SaveCredentials("http://127.0.0.1:8123", "mrossi", "segreta").Wait();

            StartApp();
            var login = WaitForPage<LoginView>();
            var entries = Find<Entry>(login).ToList();

            WaitUntil(() => entries[2].Text == "segreta", "the saved password");
            Assert.Equal("http://127.0.0.1:8123", entries[0].Text);
            Assert.Equal("mrossi", entries[1].Text);
            Assert.Contains("page: LoginView", Log.ToString());
        }

        [Fact]
        public void SignInOnlineSavesTheLoginAndOpensApplications()
        {
            SignIn();

            var galvano = ViewModelLocator.Resolve<GalvanoService>();
            Assert.Equal(Server.Url, galvano.GetHost().Result);
            Assert.Equal(Password, galvano.GetCredentials(Server.Url).Result.Password);
        }
    }
}
