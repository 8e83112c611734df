/*
 * Builds, shows and removes notification bars inside WinForms containers, all through static
 * methods. ShowNotificationBar stores the location settings in the bar's Tag and inserts the bar,
 * wrapped in an animator panel when it slides in. It then lays out the content from the left and
 * right edges, arms an optional one-shot hide timer and starts the slide. Every close path (timer,
 * close icon, action handlers that set WantCloseNotifyBar, HideAll) goes through CloseNotifyBar,
 * which reads the settings back from Tag. The static closingBars set is shared by all bars, and
 * the controls listed below a bar are shifted when it is shown and shifted back when it is
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Transitions;
using SolsaRel.Skinning;
using SolsaRel.Skinning.CustomButton.Normal;
using SolsaRel.Skinning.CustomHyperLinkEdit;
using SolsaRel.Skinning.CustomLabelEdit;
using SolsaRel.Skinning.CustomPictureBox;
using SolsaRel.Specialized.CustomControls;

namespace SolsaRel.Specialized.NotifyBar
{
	public sealed class NotifyBarController
	{
		/// <summary>
		/// Marker object placed in each animator panel's Tag.
		/// </summary>
		private static readonly object Unique = new object();
		/// <summary>
		/// Bars whose close has started but not finished: unPositionBar adds them and
		/// doUnPositionBar removes them, so repeated close requests for one bar run once. Being
		/// static, it is shared by every bar.
		/// </summary>
		private static readonly HashSet<GeneralNotifyBar> closingBars = new HashSet<GeneralNotifyBar>();
		/// <summary>
		/// Gap after larger items, a third of the bar height; with a FinalHeight of 42 this is 14
		/// pixels and distanceSmall is 7.
		/// </summary>
		private static int distance { get { return GeneralNotifyBar.FinalHeight/3; } }
		private static int distanceSmall { get { return GeneralNotifyBar.FinalHeight/6; } }

		/// <summary>
		/// Closes every GeneralNotifyBar anywhere on the form that holds the given parent control,
		/// not only bars inside that parent; nothing happens if the parent is not on a form.
		/// </summary>
		public static void HideAll(NotifyBarLocationInformation locationInformation)
		{
			Form parentForm = locationInformation.ParentControl.FindForm();
			if (parentForm!=null)
			{
				doHideAll(parentForm);
			}
		}

		/// <summary>
		/// Depth-first walk: a control that is a bar is closed, and its children are still visited
		/// afterwards.
		/// </summary>
		private static void doHideAll(Control control)
		{
			var bar = control as GeneralNotifyBar;
			if (bar!=null)
			{
				CloseNotifyBar(bar);
			}
			if (control!=null)
			{
				foreach (Control childControl in control.Controls)
				{
					doHideAll(childControl);
				}
			}
		}

		public static GeneralNotifyBar ShowNotificationBar(NotifyBarLocationInformation locationInformation, NotifyBarContentInformation contentInformation)
		{
			// The out-animation slides the bar up inside the animator panel, which positionBar
			// creates only when AnimateIntoDuration is positive, so out-without-in is rejected up
			// front.
			if (locationInformation.AnimateOutDuration > TimeSpan.Zero
				&& locationInformation.AnimateIntoDuration <= TimeSpan.Zero)
			{
				throw new Exception("Animation out of the Notify Bar is only possible if also was animated into.");
			}

			
			// Tag must hold the location settings before anything can close the bar, because
			// CloseNotifyBar casts Tag back to NotifyBarLocationInformation.
			var bar = new GeneralNotifyBar {Tag = locationInformation};
			// fillBar reads bar.Width to place right-side items, so the bar is parented and sized
			// before it is filled.
			positionBar(bar, locationInformation);
			fillBar(bar, contentInformation);
			createTimer(bar, locationInformation);
			startAnimation(bar, locationInformation);
			return bar;
		}

		private static void startAnimation(GeneralNotifyBar bar, NotifyBarLocationInformation info)
		{
			// Only whether AnimateIntoDuration is positive matters here; the slide uses a fixed
			// 200 ms linear transition of Top from -FinalHeight, set by positionBar, down to 0.
			if (info.AnimateIntoDuration > TimeSpan.Zero)
			{
				Transition.run(bar, "Top", 0, new TransitionType_Linear(200));
			}
		}

		private static void createTimer(GeneralNotifyBar bar, NotifyBarLocationInformation info)
		{
			if (info.HideAfterTime>TimeSpan.Zero)
			{
				// A WinForms timer, so Tick runs on the UI thread; Interval is the hide time in
				// whole milliseconds, e.g. 5 seconds gives 5000.
				var timer = new Timer
					{
						Interval = (int)info.HideAfterTime.TotalMilliseconds
					};
				timer.Tick += (param0, param1) =>
					{
						// Stopping on the first tick makes the timer fire only once.
						timer.Stop();
						CloseNotifyBar(bar);
					};
				timer.Start();
			}
		}

		private static void positionBar(GeneralNotifyBar bar, NotifyBarLocationInformation info)
		{
			Panel animatorPanel;
			// With an in-animation the bar sits in a panel exactly FinalHeight tall; it starts at
			// y = -FinalHeight, fully above the panel's visible area, and the Top transition
			// reveals it.
			if (info.AnimateIntoDuration>TimeSpan.Zero)
			{
				animatorPanel = new Panel
					{
						BorderStyle = BorderStyle.None,
						Padding = Padding.Empty,
						Margin = Padding.Empty,
						BackColor = SkinHelper.DialogBackgroundColor,
						Height = GeneralNotifyBar.FinalHeight,
						Tag = Unique
					};
				info.ParentControl.Controls.Add(animatorPanel);
				// Moving the new control to the last index puts it at the back of the z-order;
				// WinForms docks the highest index first, so a top-docked bar takes the topmost
				// slot above other top-docked siblings.
				info.ParentControl.Controls.SetChildIndex(animatorPanel, info.ParentControl.Controls.Count - 1);
				animatorPanel.TabStop = false;
				animatorPanel.TabIndex = 0;
				
				// Left and right anchoring keeps the bar as wide as the panel when the panel is
				// resized.
				bar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				bar.Location = new Point(0,-GeneralNotifyBar.FinalHeight);
				bar.Width = animatorPanel.ClientRectangle.Width;

				animatorPanel.Controls.Add(bar);
			}
			else
			{
				animatorPanel = null;
				
				info.ParentControl.Controls.Add(bar);
				info.ParentControl.Controls.SetChildIndex(bar, info.ParentControl.Controls.Count - 1);
				bar.TabStop = false;
				bar.TabIndex = 0;
			}

			if (info.DockTop)
			{
				if (animatorPanel == null)
				{
					bar.Dock = DockStyle.Top;
				}
				else
				{
					animatorPanel.Dock = DockStyle.Top;
				}
			}
			else
			{
				// Without DockTop the bar or panel is pinned to the parent's top-left corner and
				// given the parent's current client width.
				if (animatorPanel == null)
				{
					bar.Dock = DockStyle.None;
					bar.Location = new Point(0,0);
					bar.Width = info.ParentControl.ClientRectangle.Width;
				}
				else
				{
					animatorPanel.Dock = DockStyle.None;
					animatorPanel.Location = new Point(0, 0);
					animatorPanel.Width = info.ParentControl.ClientRectangle.Width;
				}
			}
			bar.Height = GeneralNotifyBar.FinalHeight;

			// Controls docked Top or Fill are skipped because docking already makes room. Others
			// move down by the bar height (Move) or also shrink by it (Resize): with FinalHeight
			// 42, Top 10 and Height 200 become 52 and 158. doUnPositionBar reverses this, and any
			// other enum value throws.
			switch (info.ControlBelowBehaviour)
			{
				case ControlBelowBehaviour.Move:
					foreach (Control controlBelow in info.ControlsBelow)
					{
						if (controlBelow.Dock != DockStyle.Top && controlBelow.Dock != DockStyle.Fill)
						{
							controlBelow.Top += GeneralNotifyBar.FinalHeight;
						}
					}
					break;
				case ControlBelowBehaviour.Resize:
					foreach (Control controlBelow in info.ControlsBelow)
					{
						if (controlBelow.Dock != DockStyle.Top && controlBelow.Dock != DockStyle.Fill)
						{
							controlBelow.Top += GeneralNotifyBar.FinalHeight;
							controlBelow.Height -= GeneralNotifyBar.FinalHeight;
						}
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private static void unPositionBar(GeneralNotifyBar bar, NotifyBarLocationInformation info)
		{
			// Goes ahead only for a bar still attached to a parent and holding a window handle;
			// HashSet.Add returns false when the bar is already closing, so a second request
			// during an out-animation is ignored.
			if (bar != null && bar.Parent!=null && bar.Parent.Controls.Contains(bar) && bar.IsHandleCreated && closingBars.Add(bar))
			{
				if (info.AnimateOutDuration > TimeSpan.Zero)
				{
					// Slides Top back to -FinalHeight over AnimateOutDuration and removes the bar
					// only when the transition completes.
					var t = new Transition(new TransitionType_Linear((int)info.AnimateOutDuration.TotalMilliseconds));
					t.add(bar, "Top", -GeneralNotifyBar.FinalHeight);
					t.TransitionCompletedEvent +=
						delegate
							{
								// The completion handler checks InvokeRequired and marshals onto
								// the bar's UI thread, since control removal and disposal must
								// happen there.
								if (bar.InvokeRequired)
								{
									bar.Invoke(new MethodInvoker(() => doUnPositionBar(bar, info)));
								}
								else
								{
									doUnPositionBar(bar, info);
								}
							};
					t.run();
				}
				else
				{
					doUnPositionBar(bar, info);
				}
			}
		}

		private static void doUnPositionBar(GeneralNotifyBar bar, NotifyBarLocationInformation info)
		{
			// Clears the closing mark before removing the controls.
			closingBars.Remove(bar);
			// When the bar was animated in, its parent is the animator panel; removing and
			// disposing the panel takes the bar with it.
			if (info.AnimateIntoDuration>TimeSpan.Zero)
			{
				var animatorPanel = bar.Parent;
				animatorPanel.Parent.Controls.Remove(animatorPanel);
				animatorPanel.Dispose();	
			}
			else
			{
				bar.Parent.Controls.Remove(bar);
				bar.Dispose();	
			}

			// Reverses positionBar's shift of the controls below, with the same Top/Fill
			// exclusion.
			switch (info.ControlBelowBehaviour)
			{
				case ControlBelowBehaviour.Move:
					foreach (Control controlBelow in info.ControlsBelow)
					{
						if (controlBelow.Dock != DockStyle.Top && controlBelow.Dock != DockStyle.Fill)
						{
							controlBelow.Top -= GeneralNotifyBar.FinalHeight;
						}
					}
					break;
				case ControlBelowBehaviour.Resize:
					foreach (Control controlBelow in info.ControlsBelow)
					{
						if (controlBelow.Dock != DockStyle.Top && controlBelow.Dock != DockStyle.Fill)
						{
							controlBelow.Top -= GeneralNotifyBar.FinalHeight;
							controlBelow.Height += GeneralNotifyBar.FinalHeight;
						}
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private static void fillBar(GeneralNotifyBar bar, NotifyBarContentInformation info)
		{
			// Left items start half the bar height from the left edge, and each one moves posX
			// past its width plus a gap. Right items start half the bar height from the right
			// edge, and each one moves rPosX to the left of itself. The icon is always added;
			// other items appear only when their content is given.
			int posX = GeneralNotifyBar.FinalHeight/2;

			ContextInfo ci = ContextInfoDefaults.GetContextInfo(info.Icon);

			//links
			fillBarIconLeft(ci, ref posX, bar);
			fillBarText(ci, ref posX, bar, info);
			fillBarButton1(ref posX, bar, info);
			fillBarButton2(ref posX, bar, info);
			

			//rechts
			int rPosX = bar.Width-GeneralNotifyBar.FinalHeight/2;
			fillBarCloseRight(ci, ref rPosX, bar, info);
			fillBarRightLink(ci, ref rPosX, bar, info);
			fillBarRightButton(ref rPosX, bar, info);
		}

		private static void fillBarIconLeft(ContextInfo ci, ref int posX, GeneralNotifyBar bar)
		{
			// The background image comes from the same ContextInfo as the icon and its colour,
			// chosen by the Icon value.
			bar.IntelligentBackgroundImage = ci.BackgroundImage;

			var pb = new MySkinnedPictureBox
				{
					SizeMode = PictureBoxSizeMode.AutoSize,
					Image = ci.Icon,
					Left = posX,
					ImageColor = ci.IconColor
				};

			// Vertical centring: with FinalHeight 42 and a 16-pixel icon, Top is 13.
			pb.Top = (GeneralNotifyBar.FinalHeight - pb.Height)/2;

			bar.Controls.Add(pb);
			posX += pb.Width + distance;
		}

		private static void fillBarText(ContextInfo ci, ref int posX, GeneralNotifyBar bar, NotifyBarContentInformation info)
		{
			// Text that is null, empty or only whitespace adds no label and no gap.
			if (!string.IsNullOrEmpty(info.Text) && info.Text.Trim().Length > 0)
			{
				// Auto size is off and word wrap is on, so long text wraps within the label's size
				// instead of widening it.
				var lbl = new MyLabelControl
					{
						Text = info.Text.Trim(),
						AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None,
						ForeColor = ci.TextColor,
						MyForeColor = ci.TextColor
					};
				lbl.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
				lbl.Appearance.Options.UseTextOptions = true;

				lbl.Left = posX;
				// Centred like the other items, then raised 3 pixels.
				lbl.Top = (GeneralNotifyBar.FinalHeight - lbl.Height)/2 - 3;

				bar.Controls.Add(lbl);
				posX += lbl.Width + distance;
			}
		}

		private static void fillBarButton1(ref int posX, GeneralNotifyBar bar, NotifyBarContentInformation info)
		{
			// The button appears only with both a handler and a non-empty title.
			if (info.Button1Click!=null
				&& !string.IsNullOrEmpty(info.Button1Title))
			{
				var btn = new MySimpleButton();
				btn.Text = info.Button1Title.Trim();
				btn.Height = 28;
// ReSharper disable ImplicitlyCapturedClosure
				btn.Click += (param0, param1) =>
					{
						// The handler gets the bar as sender and a fresh args object; the bar
						// closes only if the handler sets WantCloseNotifyBar.
						var args = new NotifyBarButtonClickEventArgs();
						info.Button1Click(bar, args);
						if (args.WantCloseNotifyBar)
						{
							CloseNotifyBar(bar);
						}
					};
// ReSharper restore ImplicitlyCapturedClosure

				resizeButton(btn);
				
				btn.Left = posX;
				btn.Top = (GeneralNotifyBar.FinalHeight - btn.Height) / 2;

				bar.Controls.Add(btn);
				// A small gap follows the first button, so the two action buttons sit close
				// together.
				posX += btn.Width + distanceSmall;
			}
		}

		private static void fillBarButton2(ref int posX, GeneralNotifyBar bar, NotifyBarContentInformation info)
		{
			if (info.Button2Click != null
				&& !string.IsNullOrEmpty(info.Button2Title))
			{
				var btn = new MySimpleButton();
				btn.Text = info.Button2Title.Trim();
				btn.Height = 28;
// ReSharper disable ImplicitlyCapturedClosure
				btn.Click += (param0, param1) =>
					{
						var args = new NotifyBarButtonClickEventArgs();
						info.Button2Click(bar, args);
						if (args.WantCloseNotifyBar)
						{
							CloseNotifyBar(bar);
						}
					};
// ReSharper restore ImplicitlyCapturedClosure
				
				resizeButton(btn);
				
				btn.Left = posX;
				btn.Top = (GeneralNotifyBar.FinalHeight - btn.Height) / 2;

				bar.Controls.Add(btn);
				// A full gap follows the second button.
				posX += btn.Width + distance;
			}
		}

		private static void fillBarCloseRight(ContextInfo ci, ref int rPosX, GeneralNotifyBar bar, NotifyBarContentInformation info)
		{
			if (info.ShowCloseButton)
			{
				// Anchored top-right so the icon stays at the right edge if the bar widens.
				var pb = new MySkinnedPictureBox
					{
						SizeMode = PictureBoxSizeMode.AutoSize,
						Image = SkinningResourcesHolder.X31,
						ImageColor = ci.CloseColor,
						Anchor = AnchorStyles.Top | AnchorStyles.Right
					};
// ReSharper disable ImplicitlyCapturedClosure
				pb.MouseMove += (param0, param1) => checkCloseButtonMouse(pb);
				// Hover state is rechecked on each move, enter and leave, and every check tests
				// the actual mouse position.
				pb.MouseEnter += (param0, param1) => checkCloseButtonMouse(pb);
				pb.MouseLeave += (param0, param1) => checkCloseButtonMouse(pb);
				// Any mouse click on the icon closes the bar.
				pb.MouseClick += (param0, param1) => CloseNotifyBar(bar);
// ReSharper restore ImplicitlyCapturedClosure

				pb.Left = rPosX - pb.Width;
				pb.Top = (GeneralNotifyBar.FinalHeight - pb.Height) / 2;

				bar.Controls.Add(pb);
				// rPosX moves to the icon's left edge minus a gap, so the next right-side item
				// ends there.
				rPosX = pb.Left - distance;
			}
		}

		private static void fillBarRightLink(ContextInfo ci, ref int rPosX, GeneralNotifyBar bar, NotifyBarContentInformation info)
		{
			if (info.RightLinkClick != null
				&& (!string.IsNullOrEmpty(info.RightLinkTitle)))
			{
				// Auto width sizes the link to its text before Left is computed from that width,
				// and far alignment keeps the text flush right.
				var btn = new MyColoredHyperLinkEdit {Text = info.RightLinkTitle.Trim()};
				btn.AllowAutoWidth = true;
				btn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				btn.ForeColor = ci.LinkColor;
				btn.Height = btn.CalcMinHeight();
				btn.Properties.Appearance.Options.UseTextOptions = true;
				btn.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
// ReSharper disable ImplicitlyCapturedClosure
				btn.OpenLink += (sender, e) =>
					{
						// Marking the event handled suppresses the editor's default link opening,
						// so a click only runs RightLinkClick.
						e.Handled = true;
						var args = new NotifyBarButtonClickEventArgs();
						info.RightLinkClick(bar, args);
						if (args.WantCloseNotifyBar)
						{
							CloseNotifyBar(bar);
						}
					};
// ReSharper restore ImplicitlyCapturedClosure

				
				btn.Left = rPosX - btn.Width;
				btn.Top = (GeneralNotifyBar.FinalHeight - btn.Height) / 2;

				bar.Controls.Add(btn);
				rPosX = btn.Left - distanceSmall;
			}
		}

		private static void fillBarRightButton(ref int rPosX, GeneralNotifyBar bar, NotifyBarContentInformation info)
		{
			if (info.RightButtonClick != null
				&& !string.IsNullOrEmpty(info.RightButtonTitle))
			{
				var btn = new MySimpleButton();
				btn.Text = info.RightButtonTitle.Trim();
				btn.Height = 28;
				btn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
// ReSharper disable ImplicitlyCapturedClosure
				btn.Click += (param0, param1) =>
					{
						var args = new NotifyBarButtonClickEventArgs();
						info.RightButtonClick(bar, args);
						if (args.WantCloseNotifyBar)
						{
							CloseNotifyBar(bar);
						}
					};
// ReSharper restore ImplicitlyCapturedClosure

				resizeButton(btn);
				
				// The button's right edge lands at rPosX, to the left of the link or close icon.
				btn.Left = rPosX - btn.Width;
				btn.Top = (GeneralNotifyBar.FinalHeight - btn.Height) / 2;

				bar.Controls.Add(btn);
				rPosX = btn.Left - distanceSmall;
			}
		}

		private static void checkCloseButtonMouse(MySkinnedPictureBox pictureBox)
		{
			// Shows image X30 and a hand cursor while the pointer is over the box, otherwise X31
			// and the default cursor.
			if (isMouseOver(pictureBox))
			{
				pictureBox.Image = SkinningResourcesHolder.X30;
				pictureBox.Cursor = Cursors.Hand;
			}
			else
			{
				pictureBox.Image = SkinningResourcesHolder.X31;
				pictureBox.Cursor = Cursors.Default;
			}
		}

		private static void resizeButton(Control button)
		{
			//make sure text fits in button. if not, make button larger.
			if (button.Visible)
			{
				// Only widens and never narrows, with half the button height as padding on each
				// side. At Height 28 the pad is 14: 90-pixel text in a 75-pixel button gives 75 -
				// 28 - 90 < 0, so the width becomes 118. An invisible button is left unchanged.
				using (var g = button.CreateGraphics())
				{
					SizeF textsize = g.MeasureString(button.Text, SkinHelper.DialogNormalControlFont);
					double pad = button.Height * 0.5;
					if ((button.Width - 2d*pad - textsize.Width) < 0)
					{
						button.Width = (int) (textsize.Width + 2d*pad);
					}
				}
			}
		}

		private static bool isMouseOver(Control pictureBox)
		{
			// The screen mouse position is converted to client coordinates and tested as a 1x1
			// rectangle against the client area.
			var mp = pictureBox.PointToClient(Control.MousePosition);
			return pictureBox.ClientRectangle.IntersectsWith(new Rectangle(mp, new Size(1, 1)));
		}

		public static void CloseNotifyBar(GeneralNotifyBar bar)
		{
			if (bar != null)
			{
				// ShowNotificationBar set Tag to the location settings; a bar with any other Tag
				// would fail this cast.
				unPositionBar(bar, (NotifyBarLocationInformation)bar.Tag);
			}
		}
	}
}
