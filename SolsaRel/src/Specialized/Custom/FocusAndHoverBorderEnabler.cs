/*
 * Draws a one-pixel focus and hover border around a DevExpress user control by setting its padding
 * to 1 and switching its BackColor among three skin colors. Attach must be called first, on one
 * instance only; it stores the container that every later check reads and colors. Each AttachEvent
 * overload registers a control in _controls and subscribes its focus and mouse events to a
 * recheck. Optional 150 ms polling rechecks every registered control and poll provider, and stops
 * once the container is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraEditors;
using SolsaRel.Skinning;
using System.Drawing.Drawing2D;

namespace SolsaRel.Specialized.Custom
{
	public sealed class FocusAndHoverBorderEnabler
	{
		private readonly List<Control> _controls = new List<Control>();
		private readonly List<Control> _others = new List<Control>();
		private Timer _pollTimer;
		private readonly List<IFocusAndHoverBorderPollProvider> _pollProviders = new List<IFocusAndHoverBorderPollProvider>();

		/// <summary>
		/// The container whose BackColor forms the border. Every check reads its focus state and
		/// recolors it, whichever control raised the event.
		/// </summary>
		private Skinning.CustomUserControl.DevExpressXtraUserControlBase _borderTo;
		/// <summary>
		/// Ensures only the first VisibleChanged forces a recheck.
		/// </summary>
		private bool _initialized = false;

		public void Attach(Skinning.CustomUserControl.DevExpressXtraUserControlBase borderTo, bool wantEnablePolling = false, bool wantAttachOthersInvers = false)
		{
			if (_borderTo != null)
			{
				throw new Exception("Only call 'Attach' once.");
			}
			_borderTo = borderTo;
			// With a padding of 1, the container's BackColor shows as a 1-pixel ring around its
			// children.
			_borderTo.Padding = new Padding(1, 1, 1, 1);

			_borderTo.HandleCreated += (sender, args) =>
			{
				checkChangeBorderColor(_borderTo);
			};
			_borderTo.BackColor = SkinHelper.FormElementThinBorderColor;
			_borderTo.VisibleChanged += (sender, args) =>
			{
				if (!_initialized)
				{
					_initialized = true;
					checkChangeBorderColor(_borderTo);
				}
			};

			// Registers the container itself. checkChangeBorderColor ignores controls missing from
			// _controls, so this must run before attachOthersInvers.
			AttachEvent(borderTo);

			if (wantEnablePolling)
			{
				enablePolling();
			}

			if (wantAttachOthersInvers)
			{
				attachOthersInvers(borderTo);
			}
		}

		public void AttachEvent(Control control, bool wantAttachOthersInvers = false)
		{
			_controls.Add(control);

			control.Enter += (sender, args) =>
			{
				checkChangeBorderColor(control);
			};
			control.Leave += (sender, args) =>
			{
				checkChangeBorderColor(control);
			};
            control.GotFocus += (sender, args) =>
            {
                checkChangeBorderColor(control);
            };
            control.LostFocus += (sender, args) =>
            {
                checkChangeBorderColor(control);
            };

			control.MouseMove += (sender, args) =>
			{
				checkChangeBorderColor(control);
			};
			control.MouseLeave += (sender, args) =>
			{
				checkChangeBorderColor(control);
			};

			checkChangeBorderColor(control);

			if (wantAttachOthersInvers)
			{
				attachOthersInvers(control);
			}
			cleanOthers();
		}

		/// <summary>
		/// Wires every TabStop descendant of the container, except the given control, so that its
		/// events recheck the given control. The descendants are not added to _controls.
		/// </summary>
		private void attachOthersInvers(Control control)
		{
			var activeControls = new List<Control>();
			foreach (Control control0 in _borderTo.Controls)
			{
				getAllControls(control0, activeControls);
			}

			foreach (Control control0 in activeControls)
			{
				if (control0 != control)
				{
					control0.Enter += (sender, args) =>
					{
						checkChangeBorderColor(control);
					};
					control0.Leave += (sender, args) =>
					{
						checkChangeBorderColor(control);
					};
                    control0.GotFocus += (sender, args) =>
                    {
                        checkChangeBorderColor(control);
                    };
                    control0.LostFocus += (sender, args) =>
                    {
                        checkChangeBorderColor(control);
                    };

					control0.MouseMove += (sender, args) =>
					{
						checkChangeBorderColor(control);
					};
					control0.MouseLeave += (sender, args) =>
					{
						checkChangeBorderColor(control);
					};
				}
			}
		}

		static private void getAllControls(Control control, List<Control> all)
		{
			// A parent without TabStop is skipped but still searched, so its tab-stop children are
			// found.
			if (control.TabStop)
			{
				all.Add(control);
			}
			foreach (Control control0 in control.Controls)
			{
				getAllControls(control0, all);
			}
		}

		private void cleanOthers()
		{
			// The loop enumerates _controls, so removing items from _others inside it is allowed.
			foreach (Control control in _controls.Where(_others.Contains))
			{
				_others.Remove(control);
			}
		}

		public void AttachEvent(IFocusAndHoverBorderPollProvider control)
		{
			AttachEvent(control.Control);

			_pollProviders.Add(control);
			// Focus for a provider may come from its HasFocus, which no event reports, so the
			// provider needs polling.
			enablePolling();
		}

		private void enablePolling()
		{
			if (_pollTimer == null)
			{
				// The timer is created only once, so repeated calls leave a single timer running.
				_pollTimer = new Timer { Interval = 150 };
				_pollTimer.Tick += (sender, args) =>
				{
					// Disposing the container ends polling, and the timer disposes itself.
					if (_borderTo != null && _borderTo.IsDisposed)
					{
						_pollTimer.Stop();
						_pollTimer.Dispose();
						_pollTimer = null;
						return;
					}

					foreach (var control in _controls)
					{
						checkChangeBorderColor(control);
					}

					foreach (var control in _pollProviders)
					{
						checkChangeBorderColor(control);
					}
				};
				_pollTimer.Enabled = true;
			}
		}

		public void AttachEvent(TextEdit control)
		{
			AttachEvent((Control)control);
			// MaskBox is registered too, so its focus and mouse events also update the border.
			AttachEvent(control.MaskBox);
		}

		/// <summary>
		/// Picks the color by precedence: focus on the control or the container, then hover, then
		/// the plain thin border. Attach must already have set _borderTo.
		/// </summary>
		private void checkChangeBorderColor(Control control)
		{
			if (control.IsDisposed || !_controls.Contains(control))
			{
				return;
			}

			Color newBorderColor;
			if (control.Focused
				|| control.ContainsFocus
				|| _borderTo.Focused
				|| _borderTo.ContainsFocus
			)
			{
				newBorderColor = SkinHelper.DialogTextBoxFocusedBorderColor;
			}
			else if (_borderTo.ClientRectangle.IntersectsWith(new Rectangle(_borderTo.PointToClient(Cursor.Position), new Size(1, 1))))
			{
				newBorderColor = SkinHelper.DialogTextBoxHoverBorderColor;
			}
			else
			{
				newBorderColor = SkinHelper.FormElementThinBorderColor;
			}

			_borderTo.BackColor = newBorderColor;
		}

		private void checkChangeBorderColor(IFocusAndHoverBorderPollProvider control)
		{
			if (control.Control.IsDisposed || _borderTo.IsDisposed || !_controls.Contains(control.Control))
			{
				return;
			}

			Color newBorderColor;
			// Same precedence as the Control overload, with the provider's HasFocus added as a
			// further focus source.
			if (control.HasFocus
				|| control.Control.Focused
				|| control.Control.ContainsFocus
				|| _borderTo.Focused
				|| _borderTo.ContainsFocus
			)
			{
				newBorderColor = SkinHelper.DialogTextBoxFocusedBorderColor;
			}
			else if (_borderTo.ClientRectangle.IntersectsWith(new Rectangle(_borderTo.PointToClient(Cursor.Position), new Size(1, 1))))
			{
				newBorderColor = SkinHelper.DialogTextBoxHoverBorderColor;
			}
			else
			{
				newBorderColor = SkinHelper.FormElementThinBorderColor;
			}

			_borderTo.BackColor = newBorderColor;
		}
	}
}
