// Stand-in for the Telerik calendar (not served): the calendar's views.
namespace Telerik.XamarinForms.Input
{
    public enum CalendarViewMode
    {
        Month,
        Week,
        Day
    }
}
