/*
 * Settable data for one side-menu entry: title, icon, a Type and NavigationType, and an
 * OpenInNewMaster flag. The last two properties carry a name and icon for the initial menu.
 */
using System;
using Lanvelio.Models.Navigations;
using Xamarin.Forms;

namespace Lanvelio.Models.Base
{
    public class MasterPageItem
    {
        public string Title { get; set; }
        public ImageSource IconSource { get; set; }
        public Type Type { get; set; }
        public NavigationType NavigationType { get; set; }
        public bool OpenInNewMaster { get; set; }

        // menu iniziale
        public string Menu_NomeApplicazione { get; set; }
        public ImageSource Menu_IconaApplicazione { get; set; }
    }
}
