/*
 * Carries what a notify bar shows: the icon, the message text and whether a close button appears.
 * It also holds up to four titled actions, each paired with a click handler that receives the bar
 * and a NotifyBarButtonClickEventArgs.
 */
using System;

namespace SolsaRel.Specialized.NotifyBar
{
	public sealed class NotifyBarContentInformation
	{
		public NotifyBarIcon Icon { get; set; }
		public string Text { get; set; }
		public bool ShowCloseButton { get; set; }
		public string Button1Title { get; set; }
		public EventHandler<NotifyBarButtonClickEventArgs> Button1Click { get; set; }
		public string Button2Title { get; set; }
		public EventHandler<NotifyBarButtonClickEventArgs> Button2Click { get; set; }
		public string RightLinkTitle { get; set; }
		public EventHandler<NotifyBarButtonClickEventArgs> RightLinkClick { get; set; }
		public string RightButtonTitle { get; set; }
		public EventHandler<NotifyBarButtonClickEventArgs> RightButtonClick { get; set; }
	}
}
