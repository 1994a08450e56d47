/*
 * Builds on sign-in with steps that open the ADI patient list, pick a patient and address, open
 * the patient menu and tap calendar appointments. Each step can start fresh or reuse a page the
 * test already holds, so tests can change the network or write the cache between steps. Cached
 * cares are read and written directly in the secure blob cache, with dates forced to local kind.
 */
using System.Reactive.Linq;
using Akavache;
using Lanvelio.Models.Care;
using Lanvelio.ViewModels;
using Lanvelio.Views;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace Lanvelio.Tests.Support
{
    /// <summary>
    /// Steps of the ADI application: from Applications to a patient's menu and care page.
    /// </summary>
    public abstract class PatientTest : AppTest
    {
        protected PatientListView OpenPatientList(ApplicationsView applications = null)
        {
            // With no page given, a fresh sign-in supplies one; passing the Applications page
            // reuses the current app run, as after going back while offline.
            applications ??= SignIn();
            var adi = Find<Frame>(applications).First();
            // The ADI entry is the first frame and is tapped only once visible.
            WaitUntil(() => adi.IsVisible, "the ADI button");
            Tap((TapGestureRecognizer)adi.GestureRecognizers[0]);
            var list = WaitForPage<PatientListView>();
            // The load ends with its message about the cares saved offline; a finger waits for it.
            WaitUntil(() => ViewModel<PatientListViewModel>(list).Messaggio != null, "the patient list to load");
            return list;
        }

        protected PatientMenuView OpenPatientMenu(string patient, string address, PatientListView list = null)
        {
            list ??= OpenPatientList();
            var pickers = Find<Picker>(list).ToArray();
            Pick(pickers[0], patient);
            Pick(pickers[1], address);
            Tap(FindButton(list, "CONFERMA"));
            return WaitForPage<PatientMenuView>();
        }

        protected void Pick(Picker picker, string name)
        {
            WaitUntil(() => picker.ItemsSource?.Count > 0, "items to pick");
            // Items are matched on a Name property read by reflection, so each item needs one, and
            // exactly one item must match the name.
            OnMain(() => picker.SelectedItem = picker.ItemsSource.Cast<object>().Single(i => (string)i.GetType().GetProperty("Name").GetValue(i) == name));
        }

        protected PatientCareView TapAppointment(PatientMenuView menu, int id)
        {
            var calendar = menu.FindByName<RadCalendar>("Calendar");
            // The appointment is found by its Id and tapped through the calendar on the UI thread,
            // and the care page is awaited as the result.
            OnMain(() => calendar.SendAppointmentTapped(calendar.AppointmentsSource.Single(a => ((Models.Patients.PatientScheduledCare)a).Id == id)));
            return WaitForPage<PatientCareView>();
        }

        protected static List<CareItem> CachedCares()
        {
            // Set before every cache access, so stored dates are read back as local times.
            BlobCache.ForcedDateTimeKind = DateTimeKind.Local;
            return BlobCache.Secure.GetAllObjects<CareItem>().Wait().ToList();
        }

        protected static void Cache(CareItem item)
        {
            BlobCache.ForcedDateTimeKind = DateTimeKind.Local;
            // The key comes from the item, so caching another item with the same key replaces the
            // earlier entry.
            BlobCache.Secure.InsertObject(item.GetKey(), item).Wait();
        }

        protected void BackToApplications(Page page)
        {
            Tap(page.ToolbarItems.First(t => t.Text == "Applicazioni"));
            WaitForPage<ApplicationsView>();
        }
    }
}
