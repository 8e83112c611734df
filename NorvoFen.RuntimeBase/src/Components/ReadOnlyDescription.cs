/*
 * Immutable text with a title; ToString returns the title, so wherever the object is shown as a
 * string, only the title appears.
 */
namespace NorvoFen.RuntimeBase.Components
{
    public sealed class ReadOnlyDescription
    {
        public ReadOnlyDescription( string text, string title )
        {
            Text = text;
            Title = title;
        }

        public string Text { get; }

        public string Title { get; }

        public override string ToString()
        {
            return Title;
        }
    }
}
