/*
 * Section of a patient record in a ward, with a type label and an icon path kept as a string.
 */
using Xamarin.Forms;

namespace Lanvelio.Models.Patients
{
    public class PatientSection
    {
        public int ID { get; set; }
        public int WardID { get; set; }
        public string Name { get; set; }
        public string SectionType { get; set; }
        public string IconSource { get; set; }
    }
}
