// Stand-in for the Telerik calendar (not served): an appointment the calendar shows.
using System;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public interface IAppointment
    {
        DateTime StartDate { get; set; }
        DateTime EndDate { get; set; }
        string Title { get; set; }
        string Detail { get; set; }
        Color Color { get; set; }
        bool IsAllDay { get; set; }
    }
}
