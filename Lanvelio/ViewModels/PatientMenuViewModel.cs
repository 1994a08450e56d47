/*
 * Backs the patient menu: it receives a PatientInfo on navigation, takes the title and scheduled
 * cares for the calendar from it, and checks the encrypted Akavache cache for cares of the same
 * patient and address not flagged ToSend, to decide whether the exit action is shown and which
 * access date to display. Tapping an active, not yet done appointment or reporting an unscheduled
 * care reads a GPS position, stores a new CareItem in the cache after dropping older unflagged
 * entries for that patient and address, and navigates to PatientCareViewModel with the
 * PatientInfo. The exit action navigates to the same page without creating an item.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Akavache;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Lanvelio.Extensions;
using Lanvelio.Models.Care;
using Lanvelio.Models.Navigations;
using Lanvelio.Models.Patients;
using Lanvelio.ViewModels.Base;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace Lanvelio.ViewModels
{
    public class PatientMenuViewModel : ViewModelBase
    {
        private CareItem careItem;
        private PatientInfo _patientInfo;
        private bool _registraUscitaVisible;
        private string _dataUltimoIngressoInfo;
        private MenuItem patientIcon;
        private DateTime _displayDate;
        private ObservableCollection<PatientScheduledCare> _scheduledCares;
        private DateTime? _selectedDate;

        /// <summary>
        /// Plain property without change notification; only DeterminaIngressoUscita writes it.
        /// </summary>
        public DateTime DataUltimoIngresso { get; set; }

        public CareItem CareItem
        {
            get { return careItem; }
            set
            {
                careItem = value;
                RaisePropertyChanged(() => CareItem);
            }
        }

        public PatientInfo PatientInfo
        {
            get { return _patientInfo; }
            set
            {
                _patientInfo = value;
                RaisePropertyChanged(() => PatientInfo);
                // Title and ScheduledCares come from the new info first, then the cache is re-read
                // so the exit button and last access date match this patient and address.
                Title = PatientInfo.Name;
                // A missing schedule becomes an empty collection so the calendar always binds to a
                // list.
                ScheduledCares = PatientInfo.ScheduledCares != null ? PatientInfo.ScheduledCares.ToObservableCollection() : new ObservableCollection<PatientScheduledCare>();
                DeterminaIngressoUscita();
            }
        }

        public bool RegistraUscitaVisible
        {
            get => _registraUscitaVisible;
            set { _registraUscitaVisible = value; RaisePropertyChanged(() => RegistraUscitaVisible); }
        }
        public string DataUltimoIngressoInfo
        {
            get => _dataUltimoIngressoInfo;
            set { _dataUltimoIngressoInfo = value; RaisePropertyChanged(() => DataUltimoIngressoInfo); }
        }

        public MenuItem PatientIcon
        {
            get => patientIcon;
            set
            {
                patientIcon = value;
                RaisePropertyChanged(() => PatientIcon);
            }
        }

        public DateTime DisplayDate
        {
            get => _displayDate;
            set { _displayDate = value; RaisePropertyChanged(() => DisplayDate); }
        }

        public ObservableCollection<PatientScheduledCare> ScheduledCares
        {
            get => _scheduledCares;
            set { _scheduledCares = value; RaisePropertyChanged(() => ScheduledCares); }
        }

        public DateTime? SelectedDate
        {
            get => _selectedDate;
            set { _selectedDate = value; RaisePropertyChanged(() => SelectedDate); }
        }

        public ICommand CalenderLoadCommand => new Command(async (par) => await CalenderLoadAsync(par));
        public ICommand AppointmentTappedCommand => new Command(async (par) => await AppointmentTappedAsync(par));
        public ICommand BackToListPatientsCommand => new Command(async () => await BackToListPatientsAsync());
        public ICommand RendicontaPrestazioneNonProgrammataCommand => new Command(async () => await RendicontaPrestazioneNonProgrammataAsync());
        public ICommand RegistraUscitaCommand => new Command(async () => await RegistraUscitaAsync());

        public PatientMenuViewModel()
        {
            // Assegna icona al paziente
            PatientIcon = new MenuItem()
            {
                Icon = ImageSource.FromFile(UtilityService.GetSourceImage("Base/Patients.png")) as FileImageSource,
                Text = "Cambia paziente"
            };

            // SelectedDate starts at now on every platform, DisplayDate only on Android.
            SelectedDate = DateTime.Now;

            if (Device.RuntimePlatform == Device.Android)
                DisplayDate = DateTime.Now;
        }

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;

            // Any other navigationData leaves PatientInfo, and everything its setter derives,
            // unchanged.
            if (navigationData is PatientInfo patient)
                PatientInfo = patient;

            IsBusy = false;
        }

        private async Task CalenderLoadAsync(object par)
        {
            // Expects the RadCalendar itself as the command parameter; it is switched to week view
            // and today's cell is given its own colours.
            var calendar = par as RadCalendar;
            calendar.TrySetViewMode(CalendarViewMode.Week);
            calendar.TodayCellStyle = new CalendarCellStyle
            {
                BackgroundColor = Color.FromHex("#FFFFFF"),
                TextColor = Color.FromHex("#1089A4"),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
        }

        private async Task AppointmentTappedAsync(object par)
        {
            // Confirmation is asked before the appointment is inspected, so a done or inactive
            // appointment returns without any further message after the user answers yes.
            bool res = await Application.Current.MainPage.DisplayAlert("Lanvelio",
                                                           "Procedere con la rendicontazione?", "Si", "No");
            if (res)
            {
                var prestazionePrevista = (par as AppointmentTappedEventArgs).Appointment as PatientScheduledCare;
                if (prestazionePrevista.FlgDone || !prestazionePrevista.FlgActive)
                    return;
                // A new PatientScheduledCare is built from the tapped one, so PatientInfo does not
                // hold the calendar's own appointment object.
                PatientInfo.SelectedScheduledCare = new PatientScheduledCare()
                {
                    Id = prestazionePrevista.Id,
                    Title = prestazionePrevista.Title,
                    Color = prestazionePrevista.Color,
                    StartDate = prestazionePrevista.StartDate,
                    EndDate = prestazionePrevista.EndDate,
                    IsAllDay = prestazionePrevista.IsAllDay,
                    Detail = prestazionePrevista.Detail,
                    CareId = prestazionePrevista.CareId,
                    FlgDone = prestazionePrevista.FlgDone,
                    FlgActive = prestazionePrevista.FlgActive
                };
                try
                {
                    // Scheduled start and end, now as access time, and the appointment's Id and
                    // CareId are passed on. Any exception from CreateCareItem shows the GPS alert
                    // and stops before navigation.
                    await CreateCareItem(PatientInfo.SelectedScheduledCare.StartDate, PatientInfo.SelectedScheduledCare.EndDate, DateTime.Now, prestazionePrevista.Id, prestazionePrevista.CareId);
                }
                catch (Exception)
                {
                    await DialogService.ShowAlertAsync("Impossibile rilevare la posizione GPS.", "LANVELIO", "OK");
                    return;
                }
                await NavigationService.NavigateToAsync<PatientCareViewModel>(PatientInfo, NavigationType.MasterDetail);
            }
        }

        private async Task BackToListPatientsAsync()
        {
            IsBusy = true;
            await NavigationService.NavigateToAsync<PatientListViewModel>(null, NavigationType.NavigationPage);
            IsBusy = false;
        }

        private async Task RendicontaPrestazioneNonProgrammataAsync()
        {
            IsBusy = true;
            DateTime data = DateTime.Now;
            // Clearing the selected appointment marks this care as unscheduled; CreateCareItem
            // then keeps its -1 defaults for both IDs, with no end date and start equal to access
            // time.
            PatientInfo.SelectedScheduledCare = null;
            try
            {
                await CreateCareItem(data, null, data);
            }
            catch (Exception)
            {
                await DialogService.ShowAlertAsync("Impossibile rilevare la posizione GPS.", "LANVELIO", "OK");
                // The early return skips the final reset, so IsBusy is cleared here as well.
                IsBusy = false;
                return;
            }
            await NavigationService.NavigateToAsync<PatientCareViewModel>(PatientInfo, NavigationType.MasterDetail);
            IsBusy = false;
        }

        /// <summary>
        /// scheduledCareId and careId default to -1 when the care is not tied to an appointment.
        /// </summary>
        private async Task CreateCareItem(DateTime startDate, DateTime? endDate, DateTime accessDate, int scheduledCareId = -1, int careId = -1)
        {
            var geolocService = CrossGeolocator.Current;
            // Asks for roughly 50 m accuracy and waits up to 10 seconds; if no position comes
            // back, the exception stops the method before anything is written to the cache, and
            // the caller shows it.
            geolocService.DesiredAccuracy = 50;
            var position = await geolocService.GetPositionAsync(TimeSpan.FromSeconds(10));
            // Only the access fields carry real values; exit user, date and coordinates are set to
            // 0 and DateTime.MinValue, and both user IDs are 0.
            CareItem = new CareItem(PatientInfo.ID)
            {
                AddressID = PatientInfo.SelectedAddress.ID,
                PatientName = PatientInfo.Name,
                CareID = careId,
                StartDate = startDate,
                EndDate = endDate,
                AccessUserID = 0,
                AccessDate = accessDate,
                AccessLatitude = (float)position.Latitude,
                AccessLongitude = (float)position.Longitude,
                ExitUserID = 0,
                ExitDate = DateTime.MinValue,
                ExitLatitude = 0,
                ExitLongitude = 0,
                ScheduledCareID = scheduledCareId
            };

            // Rimuove dal blob cache il record di utente in uscita senza alcuna prestazione
            BlobCache.ForcedDateTimeKind = DateTimeKind.Local;
            // ForcedDateTimeKind is set first so dates read back from the cache come out as local
            // time. Entries flagged ToSend are kept; only unflagged ones for this patient and
            // address are removed before the insert.
            foreach (CareItem item in await BlobCache.Secure.GetAllObjects<CareItem>())
            {
                if (item.PatientID == PatientInfo.ID && item.AddressID == PatientInfo.SelectedAddress.ID
                    && !item.ToSend)
                {
                    await BlobCache.Secure.InvalidateObject<CareItem>(item.GetKey());
                }
            }

            // The new item is stored under its own GetKey value, replacing any entry already under
            // that key.
            await BlobCache.Secure.InsertObject(CareItem.GetKey(), CareItem);
        }

        private async Task RegistraUscitaAsync()
        {
            IsBusy = true;
            // No CareItem is created here; the page is opened with the current PatientInfo.
            await NavigationService.NavigateToAsync<PatientCareViewModel>(PatientInfo, NavigationType.MasterDetail);
            IsBusy = false;
        }

        private void DeterminaIngressoUscita()
        {
            // The alert is started but not awaited, so the method returns while it is still shown.
            if (PatientInfo == null)
            {
                RegistraUscitaVisible = false;
                Messaggio = "Paziente o indirizzo non selezionato. Ritornare alla pagina di selezione.";
                DialogService.ShowAlertAsync(Messaggio, "LANVELIO", "OK");
                return;
            }

            int cont = 0;
            BlobCache.ForcedDateTimeKind = DateTimeKind.Local;
            // Wait blocks the calling thread until the whole cache list is read; this runs inside
            // the PatientInfo setter.
            var allCares = BlobCache.Secure.GetAllObjects<CareItem>().Wait();
            foreach (CareItem item in allCares)
            {
                if (item.PatientID == PatientInfo.ID && item.AddressID == PatientInfo.SelectedAddress.ID && !item.ToSend)
                {
                    cont += 1;
                    // With several matching entries, the last one in enumeration order sets the
                    // date shown.
                    DataUltimoIngresso = item.StartDate.Value;
                }
            }

            RegistraUscitaVisible = cont > 0;
            // The date is shown as day/month/year with 24-hour time, or "-" when no unflagged
            // entry exists.
            DataUltimoIngressoInfo = cont > 0 ? DataUltimoIngresso.ToString("dd/MM/yyyy HH:mm:ss") : "-";
        }
    }
}
