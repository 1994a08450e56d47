/*
 * ID and display name of one patient address.
 */
namespace Lanvelio.Models.Patients
{
    public class PatientAddress
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
