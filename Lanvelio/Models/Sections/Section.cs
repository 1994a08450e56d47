/*
 * Section belonging to a ward, with display text and a type string.
 */
using Xamarin.Forms;

namespace Lanvelio.Models.Sections
{
    public class Section
    {
        public int ID { get; set; }
        public int WardID { get; set; }
        public string Text { get; set; }
        public string Type { get; set; }
        
    }
}
