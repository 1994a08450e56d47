/*
 * Patient data like Patient, but it holds one SelectedAddress instead of an address list. It also
 * adds a SelectedScheduledCare next to the ScheduledCares list.
 */
using System.Collections.Generic;

namespace Lanvelio.Models.Patients
{
    public class PatientInfo
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int WardID { get; set; }

        public PatientAddress SelectedAddress { get; set; }
        public List<PatientCare> Cares { get; set; }
        public List<PatientSection> Sections { get; set; }
        public List<PatientScheduledCare> ScheduledCares { get; set; }
        public PatientScheduledCare SelectedScheduledCare { get; set; }
    }
}
