/*
 * Defines the handler signature for events that carry a sender and PropertySpecEventArgs.
 */
namespace NorvoFen.RuntimeBase.Code.Sys.Properties {
	public delegate void PropertySpecEventHandler(object sender, PropertySpecEventArgs e);
}
