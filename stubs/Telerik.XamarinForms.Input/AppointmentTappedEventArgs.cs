// Stand-in for the Telerik calendar (not served): the appointment a tap landed on.
using System;

namespace Telerik.XamarinForms.Input
{
    public class AppointmentTappedEventArgs : EventArgs
    {
        public AppointmentTappedEventArgs(IAppointment appointment)
        {
            Appointment = appointment;
        }

        public IAppointment Appointment { get; }
    }
}
