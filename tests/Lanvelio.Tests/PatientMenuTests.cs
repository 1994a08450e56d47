/*
 * Checks the patient menu reached through the patient list: its side menu, its calendar of
 * scheduled cares, and what tapping an appointment or a button opens. Each test opens a menu for a
 * patient and address from the server's shipped data, then acts through the side-menu ListView,
 * the calendar or the toolbar. Position and orientation come from environment settings read by the
 * app. Cached cares are read or written directly in the secure cache to set up and check accesses.
 */
using Lanvelio.Models.Base;
using Lanvelio.Models.Care;
using Lanvelio.Tests.Support;
using Lanvelio.ViewModels;
using Lanvelio.Views;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xunit;

namespace Lanvelio.Tests
{
    public class PatientMenuTests : PatientTest
    {
        /// <summary>
        /// Reads the shell's master page and expects exactly one ListView there; the cast fails if
        /// the main page is not the master-detail shell.
        /// </summary>
        ListView SideMenu(Page shell) => Find<ListView>(((MasterDetailView)shell).Master).Single();

        [Fact]
        public void SideMenuListsTheSectionsAndOpensThePatientMenu()
        {
            var menu = OpenPatientMenu("Giuseppe Verdi", "Via Roma 12, Parma");
            var sideMenu = SideMenu(Phone.App.MainPage);

            Assert.Equal(new[] { "Accessi domiciliari" }, sideMenu.ItemsSource.Cast<MasterPageItem>().Select(i => i.Title));
            Assert.Equal("ADI", ViewModel<MenuViewModel>(((MasterDetailView)Phone.App.MainPage).Master).NomeApplicazione);
            // Tapping the first row is expected to reopen the patient menu as a new page, so the
            // wait below compares against the old instance.
            OnMain(() => sideMenu.NotifyRowTapped(0, null));

            WaitUntil(() => Phone.TopPage is PatientMenuView other && other != menu, "a new patient menu");
            Assert.Equal(1, ViewModel<PatientMenuViewModel>(Phone.TopPage).PatientInfo.ID);
        }

        [Fact]
        public void InLandscapeTheShellIsSplitAndFollowsATurnOfTheTablet()
        {
            // Set before the app starts, so the first orientation read is landscape, which is
            // expected to split the shell.
            Environment.SetEnvironmentVariable("LANVELIO_ORIENTATION", "LandscapeLeft");
            var menu = OpenPatientMenu("Giuseppe Verdi", "Via Roma 12, Parma");
            var shell = (MasterDetailView)Phone.App.MainPage;
            var sideMenu = SideMenu(shell);

            Assert.Equal(MasterBehavior.Split, shell.MasterBehavior);
            OnMain(() => sideMenu.NotifyRowTapped(0, null));
            // The ?. lets the check run while PatientInfo is still null, so the wait covers the
            // view model receiving its patient as well as the page change; the log is added to the
            // timeout message.
            WaitUntil(() => Phone.TopPage is PatientMenuView other && other != menu && ViewModel<PatientMenuViewModel>(other).PatientInfo?.ID == 1, "a new patient menu; log:\n" + Log);

            // Portrait is expected to give SplitOnLandscape and landscape right to give Split
            // again, each asserted right after the event is sent on the UI thread.
            OnMain(() => CrossDeviceOrientation.Current.SendOrientationChanged(DeviceOrientations.Portrait));
            Assert.Equal(MasterBehavior.SplitOnLandscape, shell.MasterBehavior);
            OnMain(() => CrossDeviceOrientation.Current.SendOrientationChanged(DeviceOrientations.LandscapeRight));
            Assert.Equal(MasterBehavior.Split, shell.MasterBehavior);
        }

        [Fact]
        public void SideMenuOfAPatientWithNoSectionsOffersTheDefaultOne()
        {
            OpenPatientMenu("Maria Callas", "Via Verdi 5, Milano");

            Assert.Equal(new[] { "Rendicontazione accessi" }, SideMenu(Phone.App.MainPage).ItemsSource.Cast<MasterPageItem>().Select(i => i.Title));
        }

        [Fact]
        public void CalendarHoldsTheScheduledCaresAndTurnsToWeekWhenLoaded()
        {
            var menu = OpenPatientMenu("Giuseppe Verdi", "Via Roma 12, Parma");
            var calendar = menu.FindByName<RadCalendar>("Calendar");

            // Raising the native loaded event is what is expected to switch the calendar to week
            // view.
            OnMain(() => calendar.SendNativeControlLoaded());

            Assert.Equal(CalendarViewMode.Week, calendar.ViewMode);
            // The appointments are the patient's three scheduled cares, 501, 502 and 503 in that
            // order; 501 is the one the other tests treat as active.
            Assert.Equal(new[] { 501, 502, 503 }, calendar.AppointmentsSource.Cast<Models.Patients.PatientScheduledCare>().Select(a => a.Id));
            // A dash means no open access was found for this patient and address, which goes with
            // the pending-report button staying hidden.
            Assert.Equal("-", ViewModel<PatientMenuViewModel>(menu).DataUltimoIngressoInfo);
            Assert.False(FindButton(menu, "Completa rendicontazione in sospeso").IsVisible);
        }

        [Fact]
        public void TappedActiveAppointmentOpensAnAccessAtTheGpsPosition()
        {
            var menu = OpenPatientMenu("Giuseppe Verdi", "Via Roma 12, Parma");

            TapAppointment(menu, 501);

            Assert.Equal("Procedere con la rendicontazione?", Phone.Alerts.Last().Message);
            var access = CachedCares().Single();
            // The tap is expected to cache one access tied to patient 1, address 11, scheduled
            // care 501 and care 101, not yet marked for sending.
            Assert.Equal((1, 11, 501, 101, false), (access.PatientID, access.AddressID, access.ScheduledCareID, access.CareID, access.ToSend));
            // The expected position is the LANVELIO_POSITION value set by the AppTest constructor,
            // compared as floats.
            Assert.Equal(44.8015f, access.AccessLatitude);
            Assert.Equal(10.3279f, access.AccessLongitude);
        }

        [Fact]
        public void DoneOrInactiveAppointmentsDoNothing()
        {
            var menu = OpenPatientMenu("Giuseppe Verdi", "Via Roma 12, Parma");
            var calendar = menu.FindByName<RadCalendar>("Calendar");

            foreach (var appointment in calendar.AppointmentsSource.Cast<Models.Patients.PatientScheduledCare>().Where(a => a.Id != 501))
                OnMain(() => calendar.SendAppointmentTapped(appointment));

            // Two of the other appointments still ask for confirmation, yet with no cached care
            // and the menu still on top, neither went on to open an access.
            Assert.Equal(2, Phone.Alerts.Count(a => a.Message == "Procedere con la rendicontazione?"));
            Assert.Empty(CachedCares());
            Assert.Same(menu, Phone.TopPage);
        }

        [Fact]
        public void WithoutAPositionNoAccessIsOpenedAndTheUserIsTold()
        {
            var menu = OpenPatientMenu("Giuseppe Verdi", "Via Roma 12, Parma");
            var calendar = menu.FindByName<RadCalendar>("Calendar");
            // Set after the menu is open, so only the position reads for the tap and the button
            // below see the denied location.
            Environment.SetEnvironmentVariable("LANVELIO_POSITION", "denied");

            OnMain(() => calendar.SendAppointmentTapped(calendar.AppointmentsSource.Cast<Models.Patients.PatientScheduledCare>().Single(a => a.Id == 501)));
            WaitForAlert("Impossibile rilevare la posizione GPS.");
            Tap(FindButton(menu, "Rendiconta prestazione non programmata"));

            // The unscheduled report button is expected to raise the same alert, making two in
            // all; IsBusy false shows the busy state was reset after the failure.
            WaitUntil(() => Phone.Alerts.Count(a => a.Message == "Impossibile rilevare la posizione GPS.") == 2, "the second alert");
            Assert.False(ViewModel<PatientMenuViewModel>(menu).IsBusy);
            Assert.Same(menu, Phone.TopPage);
            Assert.Empty(CachedCares());
        }

        [Fact]
        public void UnscheduledReportOpensTheCarePage()
        {
            var menu = OpenPatientMenu("Maria Callas", "Via Verdi 5, Milano");

            Tap(FindButton(menu, "Rendiconta prestazione non programmata"));

            var care = ViewModel<PatientCareViewModel>(WaitForPage<PatientCareView>());
            Assert.Null(care.ScheduledCare);
            // An unscheduled care carries -1 for both the scheduled care ID and the care ID.
            Assert.Equal((-1, -1), (care.CareItem.ScheduledCareID, care.CareItem.CareID));
        }

        [Fact]
        public void OnlyUnsentAccessesOfThisPatientAndAddressCountAsOpen()
        {
            BackToApplications(OpenPatientList());
            Network("None");
            // None of these three counts as open for patient 1 at address 11: the first is for
            // address 12, the second is already marked to be sent, and the third belongs to
            // patient 2.
            Cache(new CareItem(1) { AddressID = 12, StartDate = new DateTime(2026, 12, 13, 8, 0, 0), ScheduledCareID = -1 });
            Cache(new CareItem(1) { AddressID = 11, StartDate = new DateTime(2026, 12, 13, 9, 0, 0), ScheduledCareID = -1, ToSend = true });
            Cache(new CareItem(2) { AddressID = 11, StartDate = new DateTime(2026, 12, 13, 10, 0, 0), ScheduledCareID = -1 });
            var menu = OpenPatientMenu("Giuseppe Verdi", "Via Roma 12, Parma", OpenPatientList((ApplicationsView)Phone.TopPage));
            Assert.Equal("-", ViewModel<PatientMenuViewModel>(menu).DataUltimoIngressoInfo);

            // An unsent care for patient 1 at address 11, added after this menu opened, so it
            // shows only on the menu reopened from the side menu.
            Cache(new CareItem(1) { AddressID = 11, StartDate = new DateTime(2026, 12, 13, 7, 30, 5), ScheduledCareID = -1 });
            var sideMenu = SideMenu(Phone.App.MainPage);
            OnMain(() => sideMenu.NotifyRowTapped(0, null));
            WaitUntil(() => Phone.TopPage is PatientMenuView other && other != menu, "a new patient menu");

            // The date of that care is shown as day/month/year with seconds, and an open access
            // makes the pending-report button visible.
            Assert.Equal("13/12/2026 07:30:05", ViewModel<PatientMenuViewModel>(Phone.TopPage).DataUltimoIngressoInfo);
            Assert.True(FindButton(Phone.TopPage, "Completa rendicontazione in sospeso").IsVisible);
        }

        [Fact]
        public void CambiaPazienteGoesBackToThePatientList()
        {
            var menu = OpenPatientMenu("Giuseppe Verdi", "Via Roma 12, Parma");

            Tap(menu.ToolbarItems.First(t => t.Text == "Cambia paziente"));

            WaitForPage<PatientListView>();
        }
    }
}
