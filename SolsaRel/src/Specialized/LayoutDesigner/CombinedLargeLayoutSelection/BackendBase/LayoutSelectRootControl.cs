using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SolsaRel.Skinning;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendInfos;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendPainters;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendViewInfos;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.Frontend;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendDimensions;
using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.Configuration;
using SolsaRel.Skinning.CustomScrollable;
using Transitions;

namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendBase
{
	/// <summary>
	/// Dies ist der einzige Platz, an dem der Frontend-Code direkt mit dem Backend-Code kommunizieren darf!
	/// </summary>
	public class LayoutSelectRootControl
		: Control
	{

		#region Constants

		private const int WMSetfocus = 7;
		
		#endregion

		#region Fields

		private readonly HitTestController _hitTestController = null;
		private BackendLayoutWrapper[] _infos = null;

		#endregion

		#region Events


		public event EventHandler<SelectedLayoutChangingEventArgs> SelectedLayoutChanging;

		public event EventHandler<SelectedLayoutChangedEventArgs> SelectedLayoutChanged;

		#endregion

		#region Constructor

		public LayoutSelectRootControl()
		{
			// In design mode none of this runs, so no styles, focus handling or event forwarding
			// are set up.
			if ( !DesignModeHelper.IsDesignMode )
			{
				this.DoubleBuffered = true;

				// Double buffering can make drawing a lot more efficient in some situations,
				this.SetStyle((ControlStyles.AllPaintingInWmPaint |
					ControlStyles.ResizeRedraw |
					ControlStyles.UserPaint |
					ControlStyles.OptimizedDoubleBuffer | // this line helps to avoid "white" flicker while scrolling!
					ControlStyles.StandardClick // we need this one, otherwise we don't get DoubleClick event
					), true);
				this.SetStyle(ControlStyles.StandardDoubleClick, false); // we don't need this one on control, otherwise 2 consecutive clicks are considerd doubleclick

				// deactivating doesn't work?!
				this.Enabled = true;
				this.Visible = true;

				// this really helps to always get the focus on TabStep even when controll receives no click...
				SetStyle(ControlStyles.Selectable, true);
				TabStop = true;

				// update formats
				UpdateStyles();

				// hit test controller to handle mouse and keyboard events on this control.
				_hitTestController = new HitTestController(this);
				// Events are re-raised with this control as sender, so subscribers never see the
				// controller.
				_hitTestController.SelectedLayoutChanging +=
					(sender, args) =>
					{
						var handler = this.SelectedLayoutChanging;
						if ( handler != null )
						{
							handler(this, args);
						}
					};

				_hitTestController.SelectedLayoutChanged +=
					(sender, args) =>
					{
						var handler = this.SelectedLayoutChanged;
						if ( handler != null )
						{
							handler(this, args);
						}
					};
			}
		}

		#endregion

		#region Method Overrides

		///
		/// this is here to help always get the focus even when only right button is clicked!
		/// http://stackoverflow.com/questions/18508332/windows-form-controls-never-get-focus-when-you-click-on-them
		/// 
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// WM_SETFOCUS is answered by selecting this control and is not passed to base, so
			// focus lands here whichever way it arrived.
			if ( m.Msg == WMSetfocus )
			{
				// 7 == WM_SETFOCUS...
				this.Select();
				m.Result = IntPtr.Zero;
			}
			else
			{
				base.WndProc(ref m);
			}
		}

		public event     EventHandler NeedUpdateUI;

		internal void NotifyNeedUpdateUI()
		{
			var handler = this.NeedUpdateUI;
			if ( handler != null )
			{
				handler(this, EventArgs.Empty);
			}
		}

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
		{
			// Arrow, Home and End keys are normally treated as dialog navigation keys and may
			// never reach KeyDown. Routing every command key through OnKeyDown here lets the strip
			// see them; keys the strip handles stop here, and others go on to base processing.
			var keyArgs = new KeyEventArgs(keyData);
			OnKeyDown(keyArgs);
			if ( keyArgs.Handled )
			{
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		#endregion
		

		protected override void OnPaintBackground ( PaintEventArgs args )
		{
			base.OnPaintBackground ( args );

			if ( !DesignModeHelper.IsDesignMode )
			{
				args.Graphics.FillRectangle ( SkinHelper.GetUntranslatedBrush ( SkinHelper.NewWebsiteWizardCombinedLayoutSelectAppearanceInfos.BackgroundColor ), args.ClipRectangle );
			}
		}

		protected override void OnPaint ( PaintEventArgs e )
		{
			base.OnPaint ( e );

			if ( !DesignModeHelper.IsDesignMode )
			{
				if ( _infos != null )
				{
					Rectangle clipRect = adjustClipRectangle ( e.ClipRectangle );
					// Only items that intersect the clip rectangle are painted, each at the x
					// position derived from its index.
					IEnumerable<int> indexesToDraw = HitTestHelper.GetCombinedItemIndexesInRect ( clipRect, _infos.Length );

					foreach ( int index in indexesToDraw )
					{
						BackendLayoutWrapper info = _infos[ index ];
						int posX = HitTestHelper.GetCombinedItemStartX ( index );

						OneCombinedItemPainter.Paint ( e.Graphics, info, posX );
					}
				}
			}
		}

		private Rectangle adjustClipRectangle ( Rectangle clipRectangle )
		{
			return clipRectangle;
		}

		public int GetXScrollPosition()
		{
			// Parent must be a MyScrollableControl, or the cast throws.
			return ((MyScrollableControl)Parent).AutoScrollPositionX;
		}

		public void SetXScrollPosition(int posX)
		{
			// Scrolling is animated by setting the parent's AutoScrollPositionX through its
			// property name, so renaming that property breaks this silently. GetXScrollPosition
			// returns intermediate values while the animation runs.
			var transition = new Transition(new TransitionType_Acceleration(ANIMATION_DELAY_SCROLL_CONTROL));
			transition.add(this.Parent, "AutoScrollPositionX", posX);
			transition.run();
		}

		protected override void OnMouseMove ( MouseEventArgs e )
		{
			base.OnMouseMove ( e );

			HitTestResult result = OneCombinedItemViewInfo.HitTest ( e.Location, _infos );
			_hitTestController.NotifyMouseMove ( result );
		}

		protected override void OnMouseLeave ( EventArgs e )
		{
			base.OnMouseLeave ( e );
			_hitTestController.NotifyMouseLeave ( );
		}

		protected override void OnMouseClick ( MouseEventArgs e )
		{
			base.OnMouseClick ( e );

			// Only a left click takes focus here, but every button is still hit-tested and
			// reported.
			if ( e.Button == MouseButtons.Left )
			{
				this.Select();
				this.Focus();
			}

			HitTestResult result = OneCombinedItemViewInfo.HitTest(e.Location, _infos);
			_hitTestController.NotifyMouseClick ( result );
		}

		protected override void OnKeyDown ( KeyEventArgs e )
		{
			base.OnKeyDown ( e );

			// With zero or one layout there is nothing to move between, so keys are ignored.
			if ( _infos != null && _infos.Length > 1 )
			{
				switch ( e.KeyCode )
				{
				case Keys.Left:

					_hitTestController.KeyboardGoLeft ( _infos );
					e.Handled = true;
					break;

				case Keys.Right:

					_hitTestController.KeyboardGoRight ( _infos );
					e.Handled = true;
					break;

				// Up is listed but left unhandled, so it is not marked as handled.
				case Keys.Up:
					break;

				case Keys.Home:

					_hitTestController.KeyboardGoFirst ( _infos );
					e.Handled = true;
					break;

				case Keys.End:

					_hitTestController.KeyboardGoLast ( _infos );
					e.Handled = true;
					break;
				}
			}
		}

		/// <summary>
		/// this is only used to initially select the first index!
		/// </summary>
		public void SelectFirst()
		{
			if ( _infos != null && _infos.Length > 0 )
			{
				_hitTestController.KeyboardGoFirst ( _infos );
			}
		}

		#region Public ResponseProviderAndStarter.cs Support


		public int ElementCount
		{
			get
			{
				if ( _infos != null )
				{
					return _infos.Length;
				}

				return 0;
			}
		}

		public BaseLayoutInfo GetSelectedLayout()
		{
			// The first item flagged Selected wins. If none is flagged, the result is null.
			BackendLayoutWrapper selectedItem = _infos == null ? null : _infos.FirstOrDefault ( l => l.State.HasFlag ( ItemState.Selected ) );

			if ( selectedItem != null )
			{
				var result = selectedItem.UnderlyingInfo;
				return result;
			}

			return null;
		}

		public BaseLayoutInfo GetLayoutByIndex ( int index )
		{
			if ( index < 0 || index >= this.ElementCount || _infos == null )
			{
				return null;
			}

			var result = _infos[ index ].UnderlyingInfo;
			return result;
		}

		public int SelectedIndex
		{
			get
			{
				var result = _infos == null ? null : _infos.FirstOrDefault ( l => l.State.HasFlag ( ItemState.Selected ) );

				if ( result != null )
				{
					return result.Index;
				}

				// -1 means nothing is selected or no layouts have been added.
				return -1;
			}
		}

		public void RemoveSelection()
		{
			_hitTestController.RemoveSelection();
		}

		public void SelectLayoutByIndex ( int index )
		{
			if ( _infos == null )
			{
				return;
			}

			HitTestResult res = new HitTestResult()
				                    {
					                    Layout = index >= 0 && index < _infos.Length ? _infos[ index ] : null,
				                    };

			_hitTestController.NotifyMouseClick(res);

			/// IMPORTANT: the prev call will only select, but doesnt' DEselect the first item
			for ( int i = 0; i < _infos.Length; i++ )
			{
				if ( i != index )
				{
					_infos[ i ].State &= ~ItemState.Selected;
				}
			}

		}

		public void AddLayouts ( BaseLayoutInfo[] infos )
		{
			/// update width - so the scrollpane can adapt its viewport
			this.Width = infos.Length * (DimensionInfos.OneLayoutBlockWidth) + (infos.Length-1)*4 + 4+4 // horz roundings
				             + 4+4;  // padding on both borders

			var tmp = new List < BackendLayoutWrapper > ( );

			int counter = 0;
			foreach ( BaseLayoutInfo info in infos )
			{
				var wrapper = new BackendLayoutWrapper ( )
				{
					UnderlyingInfo = info,
					Index = counter,
					State = ItemState.None,
					Tag = null,
				};

				tmp.Add ( wrapper );
				counter++;
			}

			// This replaces any earlier set with every state reset to None. Index always equals
			// the array position, which SelectedIndex and SelectLayoutByIndex rely on.
			_infos = tmp.ToArray ( );
		}

		#endregion

		/// <summary>
		/// Duration of the scroll animation in milliseconds.
		/// </summary>
		private const int ANIMATION_DELAY_SCROLL_CONTROL = 150;

	}
}
