/*
 * Value recorded for one section within one treatment, identified by both IDs.
 */
using Xamarin.Forms;

namespace Lanvelio.Models.Sections
{
    public class SectionItem
    {
        public int SectionID { get; set; }
        public int TreatmentID { get; set; }
        public string Value { get; set; }

    }
}
