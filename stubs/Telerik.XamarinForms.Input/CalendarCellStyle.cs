// Stand-in for the Telerik calendar (not served): how a calendar cell is drawn.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class CalendarCellStyle
    {
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
    }
}
