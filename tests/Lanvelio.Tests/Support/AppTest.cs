using System.ComponentModel;
using System.Diagnostics;
using Lanvelio.ViewModels;
using Lanvelio.Views;
using PhoneHost;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Lanvelio.Tests.Support
{
    /// <summary>
    /// One app run: a fresh cache folder, the device settings of a tablet with Wi-Fi and a GPS fix,
    /// the app started through the host stand-in, and a finger's actions on its real views.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        public const string User = "mrossi";
        public const string Password = "Infermiera1";

        readonly string dataHome;
        protected readonly StringWriter Log = new StringWriter();
        protected Phone Phone;
        CareServer server;

        protected AppTest()
        {
            dataHome = Directory.CreateTempSubdirectory("lanvelio-").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            Environment.SetEnvironmentVariable("LANVELIO_NETWORK", null);
            Environment.SetEnvironmentVariable("LANVELIO_POSITION", "44.8015,10.3279");
            Environment.SetEnvironmentVariable("LANVELIO_ORIENTATION", null);
        }

        protected CareServer Server => server ??= new CareServer();

        protected static void Network(string state) => Environment.SetEnvironmentVariable("LANVELIO_NETWORK", state);

        protected Phone StartApp()
        {
            Phone = Phone.Start(TextWriter.Synchronized(Log));
            return Phone;
        }

        public void Dispose()
        {
            Phone?.Dispose();
            server?.Dispose();
            try
            {
                Directory.Delete(dataHome, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Runs a finger's action on the app's UI thread.
        /// </summary>
        protected void OnMain(Action action) => Phone.MainThread.Invoke(action);

        protected T OnMain<T>(Func<T> read) => Phone.MainThread.Invoke(read);

        /// <summary>
        /// Waits for what the app shows, looked at on its UI thread once it runs.
        /// </summary>
        protected void WaitUntil(Func<bool> condition, string what, int seconds = 15)
        {
            var clock = Stopwatch.StartNew();
            while (!(Phone == null ? condition() : OnMain(condition)))
            {
                if (clock.Elapsed > TimeSpan.FromSeconds(seconds))
                    throw new TimeoutException("Waited in vain for " + what);
                Thread.Sleep(20);
            }
        }

        protected T WaitForPage<T>() where T : Page
        {
            WaitUntil(() => Phone.TopPage is T, typeof(T).Name + " on top; main page " + Phone.App.MainPage + "; log:\n" + Log);
            return (T)Phone.TopPage;
        }

        protected AlertArguments WaitForAlert(string message)
        {
            WaitUntil(() => Phone.Alerts.Any(a => a.Message == message), $"alert \"{message}\"; log:\n{Log}");
            return Phone.Alerts.Last(a => a.Message == message);
        }

        protected static T ViewModel<T>(Page page) => (T)page.BindingContext;

        /// <summary>
        /// The views under an element, in the order they are laid out.
        /// </summary>
        protected List<T> Find<T>(Element root) where T : Element => OnMain(() => Descendants<T>(root).ToList());

        static IEnumerable<T> Descendants<T>(Element root) where T : Element
        {
            foreach (var child in ((IElementController)root).LogicalChildren)
            {
                if (child is T found)
                    yield return found;
                foreach (var inner in Descendants<T>(child))
                    yield return inner;
            }
        }

        protected Button FindButton(Page page, string text) => Find<Button>(page).Single(b => b.Text == text);

        protected void Tap(Button button) => OnMain(() => button.SendClicked());

        protected void Tap(ToolbarItem item) => OnMain(() => ((IMenuItemController)item).Activate());

        protected void Tap(TapGestureRecognizer tap) => OnMain(() => tap.Command.Execute(tap.CommandParameter));

        /// <summary>
        /// Types the address, waits for the login saved for it to be filled in, types user and
        /// password and presses Login.
        /// </summary>
        protected void TypeLogin(string url, string user, string password)
        {
            var login = WaitForPage<LoginView>();
            var viewModel = ViewModel<LoginViewModel>(login);
            var entries = Find<Entry>(login);

            // Filling in a saved login ends with its "save" switch. An address set by the app is
            // pushed back by its two-way binding, so its lookup runs twice: wait until none is left.
            var filled = new SemaphoreSlim(0);
            PropertyChangedEventHandler onFilled = (s, e) =>
            {
                if (e.PropertyName == nameof(LoginViewModel.SavePassword))
                    filled.Release();
            };
            viewModel.PropertyChanged += onFilled;
            if (viewModel.Password == null)
                filled.Wait(TimeSpan.FromSeconds(10));
            if (entries[0].Text != url)
            {
                OnMain(() => entries[0].Text = url);
                filled.Wait(TimeSpan.FromSeconds(10));
            }
            while (filled.Wait(300))
            {
            }
            viewModel.PropertyChanged -= onFilled;

            OnMain(() =>
            {
                entries[1].Text = user;
                entries[2].Text = password;
            });
            Tap(FindButton(login, "Login"));
        }

        protected ApplicationsView SignIn(string user = User, string password = Password)
        {
            if (Phone == null)
                StartApp();
            TypeLogin(Server.Url, user, password);
            var applications = WaitForPage<ApplicationsView>();
            // The page has loaded when its last step, the RFID button, is set.
            WaitUntil(() => ViewModel<ApplicationsViewModel>(applications).Button_RFID != null, "the applications");
            return applications;
        }
    }
}
