/*
 * A care with ID and name, plus its PatientAction list, which is null until assigned.
 */
using System.Collections.Generic;

namespace Lanvelio.Models.Patients
{
    public class PatientCare
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public List<PatientAction> Actions { get; set; }
    }
}
