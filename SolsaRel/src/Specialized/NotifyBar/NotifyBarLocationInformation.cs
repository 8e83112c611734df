/*
 * Describes where and how a notify bar is placed: the parent control, docking, slide-in and
 * slide-out durations, and auto-hide time. It also lists the sibling controls to move or resize
 * while the bar is shown. A zero TimeSpan turns each timed feature off.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SolsaRel.Specialized.NotifyBar
{
	public sealed class NotifyBarLocationInformation
	{
		public NotifyBarLocationInformation()
		{
			// ControlsBelow starts empty and cannot be replaced from outside, only filled.
			ControlsBelow = new List<Control>();
		}

		public Control ParentControl { get; set; }
		public Point LocationInParent { get; set; }
		public bool DockTop { get; set; }
		public TimeSpan AnimateIntoDuration { get; set; }
		public TimeSpan AnimateOutDuration { get; set; }
		public TimeSpan HideAfterTime { get; set; }
		public static TimeSpan DefaultAnimateIntoDuration { get { return TimeSpan.FromMilliseconds(150); } }
		public static TimeSpan DefaultAnimateOutDuration { get { return TimeSpan.FromMilliseconds(150); } }
		public List<Control> ControlsBelow { get; private set; } 
		public ControlBelowBehaviour ControlBelowBehaviour { get; set; }

		/// <summary>
		/// Appends one or more controls and returns this, so calls can be chained.
		/// </summary>
		public NotifyBarLocationInformation AddControlBelow(Control control, params Control[] moreControls)
		{
			ControlsBelow.Add(control);
			foreach (Control moreControl in moreControls)
			{
				ControlsBelow.Add(moreControl);
			}
			return this;
		}
	}
}
