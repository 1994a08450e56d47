/*
 * Tests registering a patient's care, from the care page opened on an appointment or from the
 * patient menu. It checks sending online, keeping the care while offline, refusing when there is
 * no position, and leaving with ANNULLA or Indietro and resuming later. It also checks resuming an
 * access whose scheduled care cannot be found. Controls are changed through OnMain. The checks
 * read the view models, the server's received lines and the cached cares.
 */
using Lanvelio.Models.Care;
using Lanvelio.Tests.Support;
using Lanvelio.ViewModels;
using Lanvelio.Views;
using Xamarin.Forms;
using Xunit;

namespace Lanvelio.Tests
{
    public class PatientCareTests : PatientTest
    {
        /// <summary>
        /// Opens Giuseppe Verdi's menu and taps appointment 501, which gives the care page.
        /// </summary>
        PatientCareView OpenScheduledCare() => TapAppointment(OpenPatientMenu("Giuseppe Verdi", "Via Roma 12, Parma"), 501);

        /// <summary>
        /// Ticks the first and last action and fills diary, km and travel time.
        /// </summary>
        void FillIn(PatientCareView care)
        {
            var actions = care.FindByName<ListView>("ActionList");
            // The three action rows are built after the page opens, so the test waits for them
            // before looking for their switches.
            WaitUntil(() => actions.TemplatedItems.Count == 3, "the care's actions");
            // Rows 0 and 2 are ticked. These are the first and third of the three actions, sent as
            // 1001 and 1003.
            foreach (var row in new[] { 0, 2 })
            {
                // Both reading the row's view and toggling its switch go through OnMain, because
                // the list's cells belong to the UI.
                var tick = Find<Switch>(OnMain(() => ((ViewCell)actions.TemplatedItems[row]).View)).Single();
                OnMain(() => tick.IsToggled = true);
            }
            OnMain(() =>
            {
                care.FindByName<Editor>("Diary").Text = "Ferita pulita";
                care.FindByName<Entry>("Km").Text = "12";
                care.FindByName<Entry>("TravelTime").Text = "25";
            });
        }

        [Fact]
        public void RegisteredCareIsSentOnlineAndClosesTheScheduledCare()
        {
            var care = OpenScheduledCare();
            var viewModel = ViewModel<PatientCareViewModel>(care);
            Assert.Equal(501, viewModel.ScheduledCare.Id);
            // Scheduled care 501 comes with care 101 already chosen.
            Assert.Equal(101, viewModel.CareSelected.ID);

            FillIn(care);
            Tap(FindButton(care, "REGISTRA PRESTAZIONE"));

            Assert.Equal("LANVELIO", WaitForAlert("Prestazione salvata.").Title);
            var menu = ViewModel<PatientMenuViewModel>(WaitForPage<PatientMenuView>());
            // The server must have received exactly one line starting with "prestazione".
            var sent = Server.Lines.Single(l => l.StartsWith("prestazione"));
            Assert.Contains("\"actions\":[1001,1003]", sent);
            // Km "12" and travel time "25", typed as text, are sent as the numbers 12 and 25, next
            // to the diary text.
            Assert.Contains("\"km\":12,\"travelTime\":25,\"text\":\"Ferita pulita\"", sent);
            Assert.Contains("\"exitLatitude\":44.8015", sent);
            Assert.True(menu.PatientInfo.ScheduledCares.Single(s => s.Id == 501).FlgDone);
            // After the server takes the care, nothing is left cached, and the menu's last-entry
            // field shows "-".
            Assert.Empty(CachedCares());
            Assert.Equal("-", menu.DataUltimoIngressoInfo);
        }

        [Fact]
        public void RegisteredCareIsKeptToSendWhenOffline()
        {
            var care = OpenScheduledCare();
            FillIn(care);
            // The network goes down only after the form is filled, so just the sending is done
            // offline.
            Network("None");

            Tap(FindButton(care, "REGISTRA PRESTAZIONE"));

            WaitForAlert("Prestazione salvata.");
            WaitForPage<PatientMenuView>();
            var kept = CachedCares().Single();
            Assert.True(kept.ToSend);
            Assert.Equal(new[] { 1001, 1003 }, kept.Actions);
            // The kept care holds the same numbers that are sent online: km 12, travel time 25 and
            // scheduled care 501.
            Assert.Equal((12, 25, 501), (kept.Km, kept.TravelTime, kept.ScheduledCareID));
            Assert.DoesNotContain(Server.Lines, l => l.StartsWith("prestazione"));
        }

        [Fact]
        public void WithoutAPositionTheCareIsNotSavedAndTheUserIsTold()
        {
            var care = OpenScheduledCare();
            FillIn(care);
            // With LANVELIO_POSITION set to "denied", registering stops at the position step.
            Environment.SetEnvironmentVariable("LANVELIO_POSITION", "denied");

            Tap(FindButton(care, "REGISTRA PRESTAZIONE"));

            WaitForAlert("Impossibile rilevare la posizione GPS.");
            Assert.False(ViewModel<PatientCareViewModel>(care).IsBusy);
            Assert.Same(care, Phone.TopPage);
            // The care stays cached but is not marked to send, and the care page stays on top with
            // IsBusy cleared.
            Assert.False(CachedCares().Single().ToSend);
            Assert.DoesNotContain(Server.Lines, l => l.StartsWith("prestazione"));
        }

        [Fact]
        public void AnnullaKeepsTheAccessOpenAndItIsRestoredLater()
        {
            var care = OpenScheduledCare();
            FillIn(care);
            // ANNULLA leaves the access open, so the menu offers to resume it.
            Tap(FindButton(care, "ANNULLA"));

            var menu = WaitForPage<PatientMenuView>();
            var resume = FindButton(menu, "Completa rendicontazione in sospeso");
            Assert.True(resume.IsVisible);
            Tap(resume);

            var restored = ViewModel<PatientCareViewModel>(WaitForPage<PatientCareView>());
            Assert.Equal(501, restored.ScheduledCare.Id);
            // The resumed care keeps its km and diary, is still not marked to send, and starts at
            // 9:00.
            Assert.Equal((12, "Ferita pulita", false), (restored.CareItem.Km, restored.CareItem.Text, restored.CareItem.ToSend));
            Assert.Equal(new TimeSpan(9, 0, 0), restored.OraInizio);
        }

        [Fact]
        public void UnscheduledAccessRestoresItsChosenCare()
        {
            var menu = OpenPatientMenu("Maria Callas", "Via Verdi 5, Milano");
            Tap(FindButton(menu, "Rendiconta prestazione non programmata"));
            var care = WaitForPage<PatientCareView>();
            // Picking "Terapia iniettiva" chooses care 201, which has two actions.
            Pick(care.FindByName<Picker>("CareList"), "Terapia iniettiva");
            Assert.Equal(2, ViewModel<PatientCareViewModel>(care).Actions.Count);
            // Indietro also leaves the access open, like ANNULLA.
            Tap(care.ToolbarItems.First(t => t.Text == "Indietro"));

            Tap(FindButton(WaitForPage<PatientMenuView>(), "Completa rendicontazione in sospeso"));

            var restored = ViewModel<PatientCareViewModel>(WaitForPage<PatientCareView>());
            Assert.Null(restored.ScheduledCare);
            Assert.Equal(201, restored.CareSelected.ID);
            // A resumed unscheduled access has no scheduled care but keeps care 201, and its end
            // date is set.
            Assert.NotNull(restored.CareItem.EndDate);
        }

        [Fact]
        public void ScheduledAccessWhoseCareIsNoLongerListedOpensWithNoCareChosen()
        {
            var list = OpenPatientList();
            // The cached access points to scheduled care 999. The list was opened before this, and
            // the menu is then opened from that list.
            Cache(new CareItem(1) { AddressID = 11, StartDate = new DateTime(2026, 12, 10, 9, 0, 0), ScheduledCareID = 999, CareID = 101 });
            var menu = OpenPatientMenu("Giuseppe Verdi", "Via Roma 12, Parma", list);

            Tap(FindButton(menu, "Completa rendicontazione in sospeso"));

            var restored = ViewModel<PatientCareViewModel>(WaitForPage<PatientCareView>());
            WaitUntil(() => restored.OraInizio == new TimeSpan(9, 0, 0), "the access's start time");
            Assert.Null(restored.ScheduledCare);
            // The start time is restored, but neither the scheduled care nor care 101 is chosen.
            Assert.Null(restored.CareSelected);
        }

        [Fact]
        public void ScheduledAccessThatCannotBeMatchedIsDropped()
        {
            // Unlike the test above, the list here is opened again from the applications page
            // after the network is set to "None".
            BackToApplications(OpenPatientList());
            Network("None");
            Cache(new CareItem(3) { AddressID = 31, StartDate = new DateTime(2026, 12, 10, 9, 0, 0), ScheduledCareID = 999, CareID = 301 });
            var menu = OpenPatientMenu("Arturo Toscanini", "Borgo Rodolfo Tanzi 13, Parma", OpenPatientList((ApplicationsView)Phone.TopPage));

            Tap(FindButton(menu, "Completa rendicontazione in sospeso"));

            WaitForAlert("La rendicontazione non può essere portata a termine.");
            // A different menu instance comes on top, and the unmatched access has been removed
            // from the cache.
            WaitUntil(() => Phone.TopPage is PatientMenuView other && other != menu, "the patient menu again");
            Assert.Empty(CachedCares());
        }
    }
}
