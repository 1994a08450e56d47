/*
 * Drives the patient list screen through the shared sign-in and patient steps, checking where the
 * confirm button, the toolbar and the offline cache lead. Each test picks a patient and address or
 * skips them, then asserts on the resulting page, alert or view-model message. The network is
 * switched through an environment setting between steps, so a later OpenPatientList call sees the
 * app offline or online again.
 */
using Lanvelio.Models.Care;
using Lanvelio.Tests.Support;
using Lanvelio.ViewModels;
using Lanvelio.Views;
using Xamarin.Forms;
using Xunit;

namespace Lanvelio.Tests
{
    public class PatientListTests : PatientTest
    {
        [Fact]
        public void PickedPatientAndAddressOpenThePatientMenuInTheSideMenuShell()
        {
            var list = OpenPatientList();
            var pickers = Find<Picker>(list);

            Pick(pickers[0], "Giuseppe Verdi");
            // Pick alone waits for any item; waiting for exactly two also checks that the chosen
            // patient brought both of its addresses.
            WaitUntil(() => pickers[1].ItemsSource?.Count == 2, "the two addresses");
            Pick(pickers[1], "Strada Farnese 3, Busseto");
            Tap(FindButton(list, "CONFERMA"));

            var menu = WaitForPage<PatientMenuView>();
            // The patient menu is expected inside a master-detail shell that has become the main
            // page, with the side menu as its master.
            var shell = Assert.IsType<MasterDetailView>(Phone.App.MainPage);
            Assert.IsType<MenuView>(shell.Master);
            var patient = ViewModel<PatientMenuViewModel>(menu).PatientInfo;
            Assert.Equal(1, patient.ID);
            Assert.Equal(12, patient.SelectedAddress.ID);
        }

        [Fact]
        public void ConfirmWithNothingPickedAlertsAndStays()
        {
            var list = OpenPatientList();
            Tap(FindButton(list, "CONFERMA"));

            Assert.Equal("LANVELIO", WaitForAlert("Assistito o indirizzo non selezionato.").Title);
            // The same page still on top shows that confirming without a selection did not
            // navigate.
            Assert.Same(list, Phone.TopPage);
        }

        [Fact]
        public void ToolbarGoesBackToApplicationsAndOfflineThePatientsComeFromTheCache()
        {
            BackToApplications(OpenPatientList());
            Network("None");

            // With the network set to none, the three patients in the first picker must come from
            // what the earlier online load left in the cache.
            var offline = OpenPatientList((ApplicationsView)Phone.TopPage);
            Assert.Equal(3, Find<Picker>(offline).First().ItemsSource.Count);
        }

        [Fact]
        public void OnLoadCaresSavedOfflineAreCountedThenSentWhenOnline()
        {
            var list = OpenPatientList();
            Network("None");
            // Two cares are cached while offline, but only this one has ToSend set, so the message
            // expects a count of 1, not 2.
            Cache(new CareItem(2) { AddressID = 21, StartDate = new DateTime(2026, 12, 15, 11, 0, 0), ScheduledCareID = 601, Actions = new[] { 2001 }, ToSend = true });
            Cache(new CareItem(1) { AddressID = 11, StartDate = new DateTime(2026, 12, 14, 9, 0, 0), ScheduledCareID = 501 });
            BackToApplications(list);

            var offline = ViewModel<PatientListViewModel>(OpenPatientList((ApplicationsView)Phone.TopPage));
            WaitUntil(() => offline.Messaggio != null, "the offline count");
            Assert.Equal("Sono presenti 1 prestazioni salvate offline  che verranno spedite quando sarà disponibile una connessione", offline.Messaggio);

            // Passing null clears the network setting, as the AppTest constructor does, so this
            // load is online and sends the pending care.
            Network(null);
            BackToApplications(Phone.TopPage);
            var online = ViewModel<PatientListViewModel>(OpenPatientList((ApplicationsView)Phone.TopPage));
            WaitUntil(() => online.Messaggio != null, "the sent count");
            Assert.Equal("Erano presenti 1 prestazioni salvate offline che sono state ora spedite", online.Messaggio);
            // Single expects exactly one cached care left after the send, and that care no longer
            // waits to be sent.
            Assert.False(CachedCares().Single().ToSend);
            Assert.False(online.IsBusy);
            // The server's console lines are searched for the sent care's scheduled care ID; the
            // wait allows for the server logging it after the message is set.
            WaitUntil(() => Server.Lines.Any(l => l.Contains("\"scheduledCareID\":601")), "the care on the server");
        }

        [Fact]
        public void OfflineWithNoPatientsCachedTheFailedLoadIsShown()
        {
            var applications = SignIn();
            // The network goes off right after sign-in, before any patient list has loaded, so no
            // patients are in the cache yet.
            Network("None");

            var list = ViewModel<PatientListViewModel>(OpenPatientList(applications));

            Assert.Equal("Impossibile caricare i pazienti o spedire le prestazioni salvate offline.", list.Messaggio);
            Assert.Null(list.Patients);
        }
    }
}
