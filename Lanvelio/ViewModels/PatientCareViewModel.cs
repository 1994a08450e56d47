/*
 * Runs the report of one care visit for one patient, backed by unsent CareItem drafts in
 * Akavache's secure cache. Receiving a PatientInfo on navigation sets the title and loads the
 * first unsent draft for that patient and the selected address, restoring its scheduled care,
 * chosen care, actions and times. Saving takes a GPS fix, fills in exit data and the selected
 * action IDs, marks the item ToSend, clears matching drafts, hands it to GalvanoService and
 * returns to the patient menu. Going back instead replaces those drafts with the current CareItem.
 * The property setters chain into each other, so PatientInfo and CareItem must be set before
 * ScheduledCare and CareSelected.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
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
using Xamarin.Forms;

namespace Lanvelio.ViewModels
{
    public class PatientCareViewModel : ViewModelBase
    {
        #region Proprietà

        #region Pazienti

        /// <summary>
        /// Setting ScheduledCare also writes it to PatientInfo.SelectedScheduledCare, so
        /// PatientInfo must already be set; that object is the one passed back to the patient menu.
        /// </summary>
        PatientScheduledCare _scheduledCare;
        public PatientScheduledCare ScheduledCare
        {
            get => _scheduledCare;
            set
            {
                _scheduledCare = value;
                RaisePropertyChanged(() => ScheduledCare);
                PatientInfo.SelectedScheduledCare = ScheduledCare;
            }
        }

        CareItem _careItem;
        public CareItem CareItem
        {
            get => _careItem;
            set
            {
                _careItem = value;
                RaisePropertyChanged(() => CareItem);
            }
        }

        /// <summary>
        /// Time of day only, taken from CareItem.StartDate on load, and zero when the draft has no
        /// start date.
        /// </summary>
        TimeSpan _oraInizio;
        public TimeSpan OraInizio
        {
            get => _oraInizio;
            set
            {
                _oraInizio = value;
                RaisePropertyChanged(() => OraInizio);
            }
        }

        TimeSpan _oraFine;
        public TimeSpan OraFine
        {
            get => _oraFine;
            set
            {
                _oraFine = value;
                RaisePropertyChanged(() => OraFine);
            }
        }

        /// <summary>
        /// The Selected flags of these actions become the action IDs stored on the CareItem when
        /// saving.
        /// </summary>
        ObservableCollection<PatientAction> _actions;
        public ObservableCollection<PatientAction> Actions
        {
            get => _actions;
            set
            {
                _actions = value;
                RaisePropertyChanged(() => Actions);
            }
        }

        PatientCare _careSelected;
        /// <summary>
        /// A non-null care replaces Actions with that care's actions and writes its ID into
        /// CareItem.CareID, so CareItem must not be null by then. Assigning null changes neither
        /// Actions nor CareItem.
        /// </summary>
        public PatientCare CareSelected
        {
            get => _careSelected;
            set
            {
                _careSelected = value;
                RaisePropertyChanged(() => CareSelected);

                if (CareSelected != null)
                {
                    Actions = CareSelected.Actions.ToObservableCollection();
                    CareItem.CareID = CareSelected.ID;
                }
            }
        }

        PatientInfo _patientInfo;
        /// <summary>
        /// The setter sets the page title and starts the cache lookup without awaiting it. The
        /// lookup reads PatientInfo.SelectedAddress, so that must be filled in on the incoming
        /// object.
        /// </summary>
        public PatientInfo PatientInfo
        {
            get => _patientInfo;
            set
            {
                _patientInfo = value;
                RaisePropertyChanged(() => PatientInfo);
                Title = PatientInfo.Name;
                EstraiUltimoIngressoDaCacheAsync();
            }
        }

        #endregion

        #endregion

        #region ICommand

        /// <summary>
        /// A new Command is built each time the property is read.
        /// </summary>
        public ICommand BackCommand =>
            new Command(async () => await BackAsync());

        public ICommand SaveCareItemCommand =>
            new Command(async () => await SaveCareItemAsync());

        #endregion

        #region Constructors

        /// <summary>
        /// Actions starts empty so that saving can filter it even when no care is ever selected.
        /// </summary>
        public PatientCareViewModel()
        {
            Actions = new ObservableCollection<PatientAction>();
        }

        #endregion

        #region Override methods

        /// <summary>
        /// Only PatientInfo navigation data is handled; any other value leaves the view model as it
        /// was. IsBusy drops straight away because the cache load started by the PatientInfo setter
        /// is not awaited.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            switch (navigationData)
            {
                case PatientInfo pInfo:
                    IsBusy = true;
                    PatientInfo = pInfo;
                    IsBusy = false;
                    break;
            }
        }

        #endregion

        #region Methods

        public async Task SaveCareItemAsync()
        {
            IsBusy = true;

            // Recupera la geolocalizzazione
            var locator = CrossGeolocator.Current;
            // Accuracy is in metres. The fix is requested with a 10 second timeout before the
            // report is filled in; without one the report is not saved.
            locator.DesiredAccuracy = 50;
            Position position;
            try
            {
                position = await locator.GetPositionAsync(TimeSpan.FromSeconds(10));
            }
            catch (Exception)
            {
                // On failure the method stops before anything is written to CareItem or the cache.
                await DialogService.ShowAlertAsync("Impossibile rilevare la posizione GPS.", "LANVELIO", "OK");
                IsBusy = false;
                return;
            }

            CareItem.ExitDate = DateTime.Now;
            CareItem.ExitLatitude = (float)position.Latitude;
            CareItem.ExitLongitude = (float)position.Longitude;
            // For example, actions with IDs 3, 5 and 8 where only 3 and 8 are selected give the
            // array [3, 8].
            CareItem.Actions = Actions.Where(a => a.Selected).Select(a => a.ID).ToArray();
            // The cache sweeps here, in BackAsync and in the load only touch entries with ToSend
            // false, so an item marked this way is no longer treated as a draft.
            CareItem.ToSend = true;

            // Segna la prestazione pianificata come effettuata
            if (ScheduledCare != null)
            {
                ScheduledCare.FlgDone = true;
                PatientInfo.ScheduledCares.Where(a => a.Id == ScheduledCare.Id).FirstOrDefault(b => b.FlgDone = true);
            }

            // Cancella il vecchio ingresso
            BlobCache.ForcedDateTimeKind = DateTimeKind.Local;
            // Every unsent entry for this patient and this address is invalidated, not only one.
            foreach (var item in await BlobCache.Secure.GetAllObjects<CareItem>())
            {
                if (item.PatientID == PatientInfo.ID
                    && item.AddressID == PatientInfo.SelectedAddress.ID
                    && item.ToSend == false) 
                    await BlobCache.Secure.InvalidateObject<CareItem>(item.GetKey());
            }

            // Salva la prestazione
            await GalvanoService.SaveCare(CareItem);
            // The confirmation is shown only after SaveCare has completed.
            await DialogService.ShowAlertAsync("Prestazione salvata.", "LANVELIO", "OK");
            
            // Ritorna al menù del paziente
            await NavigationService.NavigateToAsync<PatientMenuViewModel>(PatientInfo, NavigationType.MasterDetail, false);
            IsBusy = false;
        }

        /// <summary>
        /// Keeps the report as a draft instead of saving it. Clearing the matching unsent entries
        /// before the insert leaves the current CareItem as the only draft this path stores for the
        /// patient and address.
        /// </summary>
        public override async Task BackAsync()
        {
            IsBusy = true;

            // Retrieve from the cache
            BlobCache.ForcedDateTimeKind = DateTimeKind.Local;
            var items = await BlobCache.Secure.GetAllObjects<CareItem>();

            foreach (var item in items)
            {
                if (item.PatientID == PatientInfo.ID
                    && item.AddressID == PatientInfo.SelectedAddress.ID
                    && item.ToSend == false)
                    await BlobCache.Secure.InvalidateObject<CareItem>(item.GetKey());
            }

            // The entry is stored under the key CareItem.GetKey() returns, which is the key the
            // sweeps use to invalidate it later.
            await BlobCache.Secure.InsertObject(CareItem.GetKey(), CareItem);

            // Ritorna al menù del paziente
            await NavigationService.NavigateToAsync<PatientMenuViewModel>(PatientInfo, NavigationType.MasterDetail, false);
            IsBusy = false;
        }

        /// <summary>
        /// Looks for the draft in the cache and restores the visit from it.
        /// </summary>
        async void EstraiUltimoIngressoDaCacheAsync()
        {
            // Retrieve from the cache
            BlobCache.ForcedDateTimeKind = DateTimeKind.Local;
            var items = BlobCache.Secure.GetAllObjects<CareItem>().Wait();

            // Only the first unsent entry for this patient and address is used; if there are
            // several, the order returned by the cache decides which.
            var item = items
                .Where(a => a.PatientID == PatientInfo.ID)
                .Where(a => a.AddressID == PatientInfo.SelectedAddress.ID)
                .Where(a => a.ToSend == false)
                .FirstOrDefault();

            // CareItem is replaced even when no draft is found, leaving it null, and then nothing
            // below runs.
            CareItem = item;

            if (CareItem != null)
            {
                // A ScheduledCareID other than -1 sends the draft down the scheduled path; -1
                // takes the branch that uses CareID instead.
                if (CareItem.ScheduledCareID != -1)
                {
                    // With neither a selected scheduled care nor a list of them, the draft's
                    // scheduled care can't be resolved, so the user is told, the draft is removed
                    // and the app returns to the patient menu.
                    if(PatientInfo.SelectedScheduledCare == null && PatientInfo.ScheduledCares == null)
                    {
                        await DialogService.ShowAlertAsync("La rendicontazione non può essere portata a termine.", "LANVELIO", "OK");

                        // Cancella il vecchio ingresso
                        BlobCache.ForcedDateTimeKind = DateTimeKind.Local;
                        var cachedItems = BlobCache.Secure.GetAllObjects<CareItem>().Wait();

                        foreach (var cItem in cachedItems)
                        {
                            if (cItem.PatientID == PatientInfo.ID
                                && cItem.AddressID == PatientInfo.SelectedAddress.ID
                                && cItem.ToSend == false
                                && cItem.ScheduledCareID == CareItem.ScheduledCareID)
                            {
                                await BlobCache.Secure.InvalidateObject<CareItem>(cItem.GetKey());
                                // Only the first entry that matches, including on ScheduledCareID,
                                // is invalidated.
                                break;
                            }
                        }

                        // Ritorna al menù del paziente
                        await NavigationService.NavigateToAsync<PatientMenuViewModel>(PatientInfo, NavigationType.MasterDetail, false);
                        return;
                    }
                    else
                    {
                        // The care selected on the patient wins. Otherwise it is looked up by the
                        // ID stored in the cached entry; with no match no care is chosen.
                        ScheduledCare = PatientInfo.SelectedScheduledCare != null ? PatientInfo.SelectedScheduledCare : PatientInfo.ScheduledCares.FirstOrDefault(a => a.Id == CareItem.ScheduledCareID);

                        // When ScheduledCare is null, the ?. operator makes the compared ID null.
                        CareSelected = PatientInfo.Cares.FirstOrDefault(a => a.ID == ScheduledCare?.CareId);
                    }
                }
                else
                {
                    // On this path EndDate is reset to the current time on every load, so OraFine
                    // shows when the draft was reopened.
                    CareItem.EndDate = DateTime.Now;
                    if (CareItem.CareID != -1)
                        CareSelected = PatientInfo.Cares.FirstOrDefault(a => a.ID == CareItem.CareID);
                }

                // For example, a StartDate of 14:35 on any day gives OraInizio 14:35:00.
                OraInizio = CareItem.StartDate.HasValue ? CareItem.StartDate.Value.TimeOfDay : new TimeSpan();
                OraFine = CareItem.EndDate.HasValue ? CareItem.EndDate.Value.TimeOfDay : new TimeSpan();
            }
        }

        #endregion

        #region Linq

        bool IsScheduledCareOfItem(PatientScheduledCare a) => a.Id == CareItem.ScheduledCareID;

        bool IsCareOfScheduledCare(PatientCare a) => a.ID == ScheduledCare.CareId;

        bool IsCareOfItem(PatientCare a) => a.ID == CareItem.CareID;

        #endregion
    }
}
