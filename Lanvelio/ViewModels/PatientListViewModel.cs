/*
 * Backs the patient selection page: when navigated to, it loads the patient list through
 * GalvanoService, then reads the cached cares and sends pending ones if a connection exists,
 * reporting the outcome in Messaggio. Choosing a Patient rebuilds Addresses from that patient, and
 * confirming with both a patient and an address builds a PatientInfo snapshot that is passed to
 * PatientMenuViewModel. Assigning PatientInfo works the other way round, looking Patient and then
 * Address up by ID in the loaded lists.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Input;
using Lanvelio.Extensions;
using Lanvelio.Models.Care;
using Lanvelio.Models.Navigations;
using Lanvelio.Models.Patients;
using Lanvelio.ViewModels.Base;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace Lanvelio.ViewModels
{
    public class PatientListViewModel : ViewModelBase
    {
        private ObservableCollection<Patient> patients;
        private Patient patient;
        private ObservableCollection<PatientAddress> addresses;
        private PatientAddress address;
        private PatientInfo patientInfo;
        private ObservableCollection<CareItem> caresToSend;

        public ObservableCollection<Patient> Patients
        {
            get { return patients; }
            set
            {
                patients = value;
                RaisePropertyChanged(() => Patients);
            }
        }

        public Patient Patient
        {
            get { return patient; }
            set
            {
                patient = value;
                RaisePropertyChanged(() => Patient);
                // Clearing the patient to null yields an empty list instead of null, so the
                // address picker always has a collection to bind to; Address itself is not touched
                // here.
                Addresses = Patient?.Addresses.ToObservableCollection() ?? new ObservableCollection<PatientAddress>();
            }
        }

        public ObservableCollection<PatientAddress> Addresses
        {
            get { return addresses; }
            set
            {
                addresses = value;
                RaisePropertyChanged(() => Addresses);
            }
        }

        public PatientAddress Address
        {
            get { return address; }
            set
            {
                address = value;
                RaisePropertyChanged(() => Address);
            }
        }

        public PatientInfo PatientInfo
        {
            get { return patientInfo; }
            set
            {
                patientInfo = value;
                RaisePropertyChanged(() => PatientInfo);
                // Patient must be set before Address because its setter rebuilds Addresses, the
                // list the next line searches. If no ID matches, Patient becomes null, Addresses
                // becomes empty and Address ends up null.
                Patient = Patients.FirstOrDefault(p => p.ID == PatientInfo.ID);
                Address = Addresses.FirstOrDefault(a => a.ID == PatientInfo.SelectedAddress.ID);
            }
        }

        /// <summary>
        /// The cares in the cache, as read by the last load.
        /// </summary>
        public ObservableCollection<CareItem> CaresToSend
        {
            get { return caresToSend; }
            set
            {
                caresToSend = value;
                RaisePropertyChanged(() => CaresToSend);
            }
        }

        /// <summary>
        /// Each read of the property builds a new Command wrapping the async method.
        /// </summary>
        public ICommand ConfirmPatientCommand => new Command(async () => await ConfirmPatientAsync());
        public ICommand BackToApplicationCommand => new Command(async () => await BackToApplicationAsync());

        public PatientListViewModel()
        {
            Title = "Selezione paziente";
        }

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            // IsBusy turns false once the cares check, sending included, has ended; a failed load
            // or sending is shown in the message.
            try
            {
                // If GetPatients throws, CheckCares is skipped and Patients keeps whatever it held
                // before.
                Patients = (await GalvanoService.GetPatients()).ToObservableCollection();
                await CheckCares();
            }
            catch (Exception)
            {
                Messaggio = "Impossibile caricare i pazienti o spedire le prestazioni salvate offline.";
            }
            IsBusy = false;
        }

        /// <summary>
        /// The count of items with ToSend set decides the message. For example, 3 such items with a
        /// connection are sent through SaveCares and the message reports 3 sent; without a
        /// connection the message says 3 will be sent later. The count is taken before sending, so
        /// it reflects the cache as read.
        /// </summary>
        private async Task CheckCares()
        {
            CaresToSend = (await GalvanoService.GetCares()).ToObservableCollection();
            // A null list and a list with no pending item end in the same message.
            if (CaresToSend != null)
            {
                int numPrestazioniDaSalvare = CaresToSend.Count(c => c.ToSend);

                if (numPrestazioniDaSalvare > 0)
                {
                    if (ConnectivityService.IsConnected())
                    {
                        await GalvanoService.SaveCares();
                        Messaggio = $"Erano presenti {numPrestazioniDaSalvare} prestazioni salvate offline che sono state ora spedite";
                    }
                    else
                    {
                        Messaggio = $"Sono presenti {numPrestazioniDaSalvare} prestazioni salvate offline " +
                            $" che verranno spedite quando sarà disponibile una connessione";
                    }
                }
                else
                {
                    Messaggio = $"Non sono presenti prestazioni salvate offline da spedire";
                }
            }
            else
            {
                Messaggio = $"Non sono presenti prestazioni salvate offline da spedire";
            }
        }

        private async Task BackToApplicationAsync()
        {
            IsBusy = true;
            await NavigationService.NavigateToAsync<ApplicationsViewModel>(null, NavigationType.NavigationPage);
            IsBusy = false;
        }

        private async Task ConfirmPatientAsync()
        {
            IsBusy = true;
            // Both a patient and an address are required; otherwise an alert is shown and the page
            // stays where it is.
            if (Patient != null && Address != null)
            {
                // Assigning through the property runs its setter, which re-resolves Patient and
                // Address by these IDs before the snapshot is sent to the menu page.
                PatientInfo = new PatientInfo
                {
                    ID = Patient.ID,
                    Cares = Patient.Cares,
                    SelectedAddress = Address,
                    Name = Patient.Name,
                    WardID = Patient.WardID,
                    Sections = Patient.Sections,
                    ScheduledCares = Patient.ScheduledCares
                };
                await NavigationService.NavigateToAsync<PatientMenuViewModel>(PatientInfo, NavigationType.MasterDetail, true);
            }
            else
            {
                await DialogService.ShowAlertAsync("Assistito o indirizzo non selezionato.", "LANVELIO", "OK");
            }

            IsBusy = false;
        }
    }
}
