using System;

namespace Lanvelio.Models.Care
{
    /// <summary>
    /// One visit at a patient address, with the user, position and time recorded at arrival and at
    /// exit.
    /// </summary>
    public class CareItem
    {
        public CareItem(int patient)
        {
            this.PatientID = patient;
        }

        public int PatientID { get; set; }
        public string PatientName { get; set; }
        public int AddressID { get; set; }
        public int CareID { get; set; }
        public int ScheduledCareID { get; set; }
        public int Km { get; set; }
        public int TravelTime { get; set; }
        public string Text { get; set; }
        public int[] Actions { get; set; }

        // arrivo
        public int AccessUserID { get; set; }
        public float AccessLatitude { get; set; }
        public float AccessLongitude { get; set; }
        // uscita
        public int ExitUserID { get; set; }
        public float ExitLatitude { get; set; }
        public float ExitLongitude { get; set; }

        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        public DateTime AccessDate { get; set; }
        public DateTime ExitDate { get; set; }

        /// <summary>
        /// IDs and start time are joined with "_", e.g. patient 12 at address 3 gives "12_3_"
        /// followed by the 14 digits of the start time. StartDate must be set.
        /// </summary>
        public string GetKey()
        {
            return this.PatientID.ToString()+"_"+this.AddressID.ToString()+"_"+this.StartDate.Value.ToString("yyyyMMddHHmmss");
        }

        public bool ToSend { get; set; }
    }
}
