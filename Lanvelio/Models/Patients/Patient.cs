/*
 * Patient with ward and lists of addresses, cares, sections and scheduled cares. The class never
 * creates these lists, so each stays null until assigned.
 */
using System.Collections.Generic;

namespace Lanvelio.Models.Patients
{
    public class Patient
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int WardID { get; set; }
        public List<PatientAddress> Addresses { get; set; }
        public List<PatientCare> Cares { get; set; }
        public List<PatientSection> Sections { get; set; }
        public List<PatientScheduledCare> ScheduledCares { get; set; }
    }
}
