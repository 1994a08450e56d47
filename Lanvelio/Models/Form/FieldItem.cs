/*
 * One string value for a field, keyed by field ID and sheet item ID.
 */
using Lanvelio.Extensions;

namespace Lanvelio.Models.Form
{
    public class FieldItem
    {
        public int FieldID { get; set; }
        public int SheetItemID { get; set; }
        public string Value { get; set; }

    }
}
