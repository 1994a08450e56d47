/*
 * Named action with an ID and a Selected flag for choosing it.
 */
namespace Lanvelio.Models.Patients
{
    public class PatientAction
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool Selected { get; set; }
    }
}
