using System.Windows.Forms;

namespace SolsaRel.Specialized.Custom
{
    /// <summary>
    /// A control whose focus FocusAndHoverBorderEnabler cannot see through Focused alone (an
    /// editor with its own popup or inner window); the enabler polls HasFocus.
    /// </summary>
    public interface IFocusAndHoverBorderPollProvider
    {
        Control Control { get; }
        bool HasFocus { get; }
    }
}
