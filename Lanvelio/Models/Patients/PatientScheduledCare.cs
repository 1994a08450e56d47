/*
 * Scheduled care shown as an appointment through the Telerik IAppointment interface. Its color is
 * computed from the active and done flags rather than stored.
 */
using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace Lanvelio.Models.Patients
{
    public class PatientScheduledCare : IAppointment
    {
        public DateTime StartDate { get; set; }
        /// <summary>
        /// Four fixed colors come from the two flags: inactive and done gives #E9E9E9, inactive
        /// only #D3D3D3, active and done #B6E6F9, and active but not done #1CCCA0.
        /// </summary>
        public Color Color {
            get
            {
                if (!FlgActive)
                    return Color.FromHex(FlgDone ? "#E9E9E9" : "#D3D3D3");
                else
                    return Color.FromHex(FlgDone ? "#B6E6F9" : "#1CCCA0");
            }
            // The setter discards the value, so assigning Color has no effect.
            set
            {

            }
        }
        public DateTime EndDate { get; set; }
        public string Title { get; set; }
        public bool IsAllDay { get; set; }

        public string Detail { get; set; }
        public int CareId { get; set; }

        public int Id { get; set; }

        public bool FlgDone { get; set; }
        public bool FlgActive { get; set; }
    }
}
