/*
 * Carries one form element's settings. HtmlFormController maps each property to an indexed
 * "element-…-N" key and back, and the validator checks Name or Value depending on Type.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.HtmlForm
{
    public sealed class HtmlFormElementModel
    {
        public string Attributes { get; set; }
        public string DefaultValue { get; set; }
        public HtmlFormElementType Type { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool IsMultiLine { get; set; }
        public bool IsRequired { get; set; }
        public string InputType { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
