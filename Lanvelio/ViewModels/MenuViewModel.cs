/*
 * Builds the side menu for a patient. InitializeAsync accepts a PatientInfo, keeps it, takes its
 * sections (substituting one default section when there are none) and assigns Sections; that
 * setter calls GeneraMenuItems, which rebuilds MenuItems and sets the header name and icon from
 * the first item. NavigateCommand opens the selected item's view model type and passes the stored
 * PatientInfo as navigation data, so the next page works on the same patient.
 */
using Lanvelio.Models.Base;
using System.Windows.Input;
using System.Collections.Generic;
using Xamarin.Forms;
using Lanvelio.Models.Patients;
using Lanvelio.Models.Navigations;
using Lanvelio.ViewModels.Base;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvelio.ViewModels
{
    public class MenuViewModel : ViewModelBase
    {
        private ObservableCollection<MasterPageItem> menuItems;
        private string label;
        private string nomeApplicazione;
        private ImageSource iconaApplicazione;
        private PatientInfo patientInfo;
        private List<PatientSection> sections;

        public MenuViewModel()
        {
            // In the constructor the field is always still null, so bindings get an empty
            // collection until Sections are set.
            if (MenuItems == null) MenuItems = new ObservableCollection<MasterPageItem>();
        }

        /// <summary>
        /// L'elenco delle voci di menù da generare nella pagina
        /// </summary>
        public ObservableCollection<MasterPageItem> MenuItems
        {
            get
            {
                return menuItems;
            }
            set
            {
                menuItems = value;
                RaisePropertyChanged(() => MenuItems);
            }
        }

        /// <summary>
        /// L'etichetta da visualizzare nel titolo
        /// </summary>
        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
                RaisePropertyChanged(() => Label);
            }
        }

        /// <summary>
        /// Il nome dell'applicazione specifica scelta dall'utente
        /// </summary>
        public string NomeApplicazione
        {
            get
            {
                return nomeApplicazione;
            }
            set
            {
                nomeApplicazione = value;
                RaisePropertyChanged(() => NomeApplicazione);
            }
        }

        /// <summary>
        /// La risorsa immagine per l'intestazione dell'app specifica
        /// </summary>
        public ImageSource IconaApplicazione
        {
            get
            {
                return iconaApplicazione;
            }
            set
            {
                iconaApplicazione = value;
                RaisePropertyChanged(() => IconaApplicazione);
            }
        }

        /// <summary>
        /// Classe messa a disposizione dalle app specifiche che contiene le informazioni sul paziente
        /// </summary>
        public PatientInfo PatientInfo
        {
            get
            {
                return patientInfo;
            }
            set
            {
                patientInfo = value;
                RaisePropertyChanged(() => PatientInfo);
            }
        }

        public List<PatientSection> Sections
        {
            get
            {
                return sections;
            }
            set
            {
                sections = value;
                RaisePropertyChanged(() => Sections);
                //IMPOSTO LE APPLICAZIONI NEL MENU DI NAVIGAZIONE 
                GeneraMenuItems("PatientSection");
            }
        }

        public ICommand NavigateCommand => new Command<MasterPageItem>(
            async (MasterPageItem item) => await NavigateAsync(item));

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            // Only a PatientInfo payload is handled; any other data leaves the menu unchanged and
            // just toggles IsBusy.
            switch (navigationData)
            {
                case PatientInfo info:

                    PatientInfo = info;

                    var patientSections = info.Sections;

                    // Example: a patient with zero sections gets one "SingoliAccessi" section, so
                    // the menu shows a single "Rendicontazione accessi" entry.
                    if (patientSections.Count == 0)
                        patientSections = new List<PatientSection>() { new PatientSection()
                        {
                            SectionType = "SingoliAccessi",
                            Name = "Rendicontazione accessi"
                        } };

                    // The setter, not this method, rebuilds the menu items.
                    Sections = patientSections;

                    break;
            }

            IsBusy = false;
        }

        /// <summary>
        /// Generazione dei pulsanti di menù nella pagina
        /// Tipi supportati:
        /// 1. PatientSection
        /// </summary>
        /// <param name="tipo"></param>
        void GeneraMenuItems(string tipo)
        {
            // Items go into a fresh collection that is swapped in whole, so the view receives one
            // change notification for MenuItems.
            ObservableCollection<MasterPageItem> items = new ObservableCollection<MasterPageItem>();

            if (tipo == "PatientSection")
            {
                //All'interno di ogni sezione eseguo un fork su base case
                foreach (PatientSection ps in Sections)
                {
                    // Only "SingoliAccessi" sections produce an entry; for example sections
                    // [SingoliAccessi, X] yield one item.
                    switch (ps.SectionType)
                    {
                        case "SingoliAccessi":
                            items.Add(new MasterPageItem()
                            {
                                Title = ps.Name,
                                IconSource = ImageSource.FromFile(UtilityService.GetSourceImage("Base/Go.png")),
                                Type = typeof(PatientMenuViewModel),
                                OpenInNewMaster = false,
                                NavigationType = NavigationType.MasterDetail,
                                Menu_NomeApplicazione = "ADI",
                                Menu_IconaApplicazione =
                                ImageSource.FromFile(
                                    UtilityService.GetSourceImage("Application/ADI.png"))
                            });

                            break;
                        default: break;
                    }
                }

                // Assigned even when empty; in that case FirstOrDefault below returns null and the
                // header keeps its previous values.
                MenuItems = items;
            }

            //Imposta nome e icona dell'applicazione specifica nel menu
            MasterPageItem masterPageItem = MenuItems.FirstOrDefault();

            if (masterPageItem != null)
            {
                // Normalized to upper case with the invariant culture.
                NomeApplicazione = masterPageItem.Menu_NomeApplicazione.ToUpperInvariant();
                IconaApplicazione = masterPageItem.Menu_IconaApplicazione;
            }
        }

        /// <summary>
        /// Permette di navigare attraverso gli item del menu
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        async Task NavigateAsync(MasterPageItem item)
        {
            IsBusy = true;

            // The stored PatientInfo is passed on whichever item is chosen.
            await NavigationService.NavigateToAsync(item.Type, PatientInfo, item.NavigationType, item.OpenInNewMaster);

            IsBusy = false;
        }
    }
}
