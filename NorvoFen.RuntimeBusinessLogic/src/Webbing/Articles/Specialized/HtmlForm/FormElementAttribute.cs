/*
 * Attaches a text to enum members and reads it back by finding the member's field through
 * reflection.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.HtmlForm
{
    [System.AttributeUsage(System.AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public sealed class FormElementAttribute : System.Attribute
    {
        public FormElementAttribute(string description)
        {
            this.Description = description;
        }

        /// <summary>
        /// Kept private, so Get is the only way to read it.
        /// </summary>
        private string Description { get; set; }

        public static string Get(System.Enum value)
        {
            // The member's ToString text is used as the field name, so value should be one
            // declared member.
            var attributes = (FormElementAttribute[])value
                .GetType()
                .GetField(value.ToString())
                .GetCustomAttributes(typeof(FormElementAttribute), false);
            // A member without the attribute gives null.
            if (attributes.Length == 0)
            {
                return null;
            }
            return attributes[0].Description;
        }
    } // FormElementAttribute
} // NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.HtmlForm
