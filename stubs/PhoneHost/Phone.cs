// Host stand-in: plays the phone's part for Lanvelio.App with no renderer. It starts the app on its
// own UI thread, puts each new main page on screen, prints each page that comes on top and each
// alert, and answers each alert with its accept button, as a person tapping it would (an alert with
// one button is closed with that button).
using System;
using System.Collections.Generic;
using System.IO;
using Lanvelio;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class Phone : IDisposable
    {
        static readonly PlatformServices platformServices = new PlatformServices();
        static bool platformReady;
        readonly object gate = new object();
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        readonly TextWriter log;
        Page topPage;

        Phone(TextWriter log)
        {
            this.log = log;
            MainThread = new MainThread(ex => log.WriteLine($"error: {ex}"));
        }

        /// <summary>
        /// The app's UI thread: a finger acts through it.
        /// </summary>
        public MainThread MainThread { get; }

        public App App { get; private set; }

        /// <summary>
        /// The page the user sees: the current page of the navigation pages, inside the side-menu
        /// shell's detail.
        /// </summary>
        public Page TopPage
        {
            get { lock (gate) return topPage; }
        }

        public IReadOnlyList<AlertArguments> Alerts
        {
            get { lock (gate) return alerts.ToArray(); }
        }

        /// <summary>
        /// Does the phone's part for Xamarin.Forms, then starts the app.
        /// </summary>
        public static Phone Start(TextWriter log)
        {
            if (!platformReady)
            {
                platformReady = true;
                Device.PlatformServices = platformServices;
                Device.SetIdiom(TargetIdiom.Tablet);
                DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            }
            Device.Info = new TabletInfo();

            var phone = new Phone(log);
            platformServices.MainThread = phone.MainThread;
            MessagingCenter.Subscribe<Page, AlertArguments>(phone, Page.AlertSignalName, (page, alert) => phone.OnAlert(alert));
            phone.MainThread.Invoke(() =>
            {
                phone.App = new App();
                phone.App.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                        phone.OnMainPage();
                };
                phone.OnMainPage();
                phone.App.SendStart();
            });
            return phone;
        }

        public void Dispose()
        {
            MainThread.Invoke(() => App.SendSleep());
            MainThread.Dispose();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
        }

        void OnAlert(AlertArguments alert)
        {
            lock (gate)
                alerts.Add(alert);
            log.WriteLine($"alert: {alert.Title} | {alert.Message} [{alert.Accept ?? alert.Cancel}]");
            alert.SetResult(alert.Accept != null);
        }

        void OnMainPage()
        {
            var mainPage = App.MainPage;
            if (mainPage == null)
                return;
            mainPage.IsPlatformEnabled = true;
            Watch(mainPage);
            ShowTopPage();
        }

        void Watch(Page page)
        {
            if (page is NavigationPage navigationPage)
            {
                navigationPage.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(NavigationPage.CurrentPage))
                        ShowTopPage();
                };
            }
            else if (page is MasterDetailPage masterDetailPage)
            {
                masterDetailPage.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(MasterDetailPage.Detail))
                    {
                        Watch(masterDetailPage.Detail);
                        ShowTopPage();
                    }
                };
                if (masterDetailPage.Detail != null)
                    Watch(masterDetailPage.Detail);
            }
        }

        void ShowTopPage()
        {
            var top = Top(App.MainPage);
            lock (gate)
            {
                if (top == topPage)
                    return;
                topPage = top;
            }
            log.WriteLine($"page: {top?.GetType().Name}");
        }

        static Page Top(Page page)
        {
            if (page is MasterDetailPage masterDetailPage)
                return Top(masterDetailPage.Detail);
            if (page is NavigationPage navigationPage)
                return Top(navigationPage.CurrentPage);
            return page;
        }
    }
}
