/*
 * Form field definition: ID, ward, name, a type name and content, all plain settable strings and
 * ints.
 */
namespace Lanvelio.Models.Form
{
    public class FormField
    {
        public int ID { get; set; }
        public int WardID { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Content { get; set; }
    }
}
