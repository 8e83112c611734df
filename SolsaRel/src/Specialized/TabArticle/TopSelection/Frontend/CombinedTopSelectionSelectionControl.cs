/*
 * Hosts one TopSelectionRootControl as its only child, created lazily, and passes every item
 * operation and query on to it after making sure it exists. Events raised by the child are
 * re-raised with this control as sender. Height, back colour and size limits are pinned to skin
 * and dimension values, whatever is assigned. CheckRepositionRedrawChildAfterCountChange
 * re-centres the child horizontally and repaints it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SolsaRel.Skinning;
using SolsaRel.Skinning.CustomScrollable;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendBase;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendDimensions;
using SolsaRel.Specialized.TabArticle.TopSelection.Configuration;

namespace SolsaRel.Specialized.TabArticle.TopSelection.Frontend
{
	public class CombinedTopSelectionSelectionControl : MyScrollableControl
	{

		/// <summary>
		/// Being static, this can be called before any instance exists; the value comes straight
		/// from ImageInfos.LayoutInhaltSize.
		/// </summary>
		public static Size GetContentImageDimensions()
		{
			return ImageInfos.LayoutInhaltSize;
		}

		public CombinedTopSelectionSelectionControl()
		{
			// In the designer the paint and focus styles are left alone; the height and back
			// colour below are applied in both cases.
			if (!DesignModeHelper.IsDesignMode)
			{
				DoubleBuffered = true;
				SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				SetStyle(ControlStyles.ResizeRedraw, true);
				SetStyle(ControlStyles.UserPaint, true);
				SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
				// With StandardDoubleClick off, the control raises no DoubleClick event, while
				// StandardClick and Selectable keep it clickable and focusable.
				SetStyle(ControlStyles.StandardDoubleClick, false);
				SetStyle(ControlStyles.StandardClick, true);
				SetStyle(ControlStyles.Selectable, true);
				// UpdateStyles applies the style bits set above to the existing window.
				UpdateStyles();
				Enabled = true;
				Visible = true;
				TabStop = true;
			}
			// Height here is the hiding property below, whose setter always writes
			// OuterControlTotalHeight.
			Height = DimensionInfos.OuterControlTotalHeight;
			BackColor = SkinHelper.TextTabsImageEditingDimensions.BackColor;
		}

		/// <summary>
		/// Focus goes to this control first and then to the inner child, which is created here if
		/// needed so that Controls[0] exists.
		/// </summary>
		public void SelectAndFocus()
		{
			Select();
			Focus();
			ensureChildControl();
			Controls[0].Select();
			Controls[0].Focus();
		}

		protected override Padding DefaultMargin
		{
			get
			{
				return new Padding(0, 0, 0, 0);
			}
		}

		/// <summary>
		/// Fügt einen Eintrag hinzu. Dieser ist dann selektiert.
		/// </summary>
		public void AddItem(BaseTabItemInfo info)
		{
			// Calling SelectLast right after adding is what makes the new entry the selected one.
			ensureChildControl();
			var topSelect = (TopSelectionRootControl)Controls[0];
			topSelect.AddItem(info);
			topSelect.SelectLast();
		}

		/// <summary>
		/// Fügt mehrere Einträge hinzu. Der erste ist dann selektiert.
		/// </summary>
		/// <param name="infos"></param>
		public void AddItems(params BaseTabItemInfo[] infos)
		{
			// ItemCount itself creates the child, so this check also works on a fresh control; a
			// call with an empty array leaves the count at zero, so a later call is still allowed.
			if (ItemCount>0)
			{
				throw new Exception("AddItems für das Header-Auswahl-Control darf nur einmal aufgerufen werden.");
			}
			ensureChildControl();
			var topSelect = (TopSelectionRootControl)Controls[0];
			topSelect.AddItems(infos);
			topSelect.SelectFirst();
		}

		public string EmptyText
		{
			get
			{
				ensureChildControl();
				return ((TopSelectionRootControl)Controls[0]).EmptyText;
			}
			set
			{
				ensureChildControl();
				((TopSelectionRootControl)Controls[0]).EmptyText = value;
			}
		}
		/// <summary>
		/// Reading the count creates the inner child if it is absent.
		/// </summary>
		public int ItemCount
		{
			get
			{
				ensureChildControl();
				return ((TopSelectionRootControl)Controls[0]).ItemCount;
			}
		}

		public BaseTabItemInfo[] GetItems()
		{
			ensureChildControl();
			return ((TopSelectionRootControl)Controls[0]).GetItems();
		}

		public BaseTabItemInfo GetSelectedHeaderItem()
		{
			ensureChildControl();
			return ((TopSelectionRootControl)Controls[0]).GetSelectedHeaderItem();
		}

		public BaseTabItemInfo GetHeaderItemAt(int index)
		{
			ensureChildControl();
			return ((TopSelectionRootControl)Controls[0]).GetHeaderItemAt(index);
		}

		/// <summary>
		/// Ersetzt das Element an einer bestimmten Stelle durch ein neues. Die Selektion/Ansicht/Abwahl bleibt erhalten.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="info"></param>
		public void UpdateHeaderItemAt(int index, BaseTabItemInfo info)
		{
			ensureChildControl();
			((TopSelectionRootControl)Controls[0]).UpdateHeaderItemAt(index, info);
		}

		/// <summary>
		/// Ersetzt das Element mit der gleichen Id/PID durch ein neue. Die Selektion/Ansicht/Abwahl bleibt erhalten.
		/// </summary>
		/// <param name="info"></param>
		public void UpdateHeaderItem(BaseTabItemInfo info)
		{
			ensureChildControl();
			((TopSelectionRootControl)Controls[0]).UpdateHeaderItem(info);
		}

		public void DeleteItem(BaseTabItemInfo item)
		{
			ensureChildControl();
			((TopSelectionRootControl)Controls[0]).DeleteItem(item);
		}

		/// <summary>
		/// Entfernt das Element an einer bestimmten Stelle. Die Selektion wird entsprechend angepasst.
		/// D.h. beim Löschen des aktuellen Eintrags wird das Element an gleicher Stelle (also der dahinter liegende Eintrag)
		/// oder ggf. das davor liegende Element (falls keins an gleicher Stelle vorhanden ist) selektiert.
		/// </summary>
		/// <param name="index"></param>
		public void RemoveItemAt(int index)
		{
			ensureChildControl();
			((TopSelectionRootControl)Controls[0]).RemoveItemAt(index);
		}

		public void RemoveSelection()
		{
			ensureChildControl();
			((TopSelectionRootControl)Controls[0]).RemoveSelection();
		}

		public void SelectItemAt(int index)
		{
			ensureChildControl();
			((TopSelectionRootControl)Controls[0]).SelectItemAt(index);
		}

		/// <summary>
		/// Creates the child once the control itself is created, even if no item method was called
		/// before.
		/// </summary>
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			ensureChildControl();
		}

		/// <summary>
		/// Each of these events is raised only by the forwarding handlers set up in
		/// ensureChildControl, with this control as sender.
		/// </summary>
		public event EventHandler PlusClick;

		public event EventHandler<RightClickOnItemEventArgs> RightClickOnItem;
		public event EventHandler<SelectedTabItemChangingEventArgs> SelectedHeaderItemChanging;
		public event EventHandler<SelectedTabItemChangedEventArgs> SelectedHeaderItemChanged;

		public event EventHandler NeedUpdateUI;

		/// <summary>
		/// Re-centres the child vertically on every client size change, e.g. client height 40 and
		/// child height 30 give Top 5; a child taller than the client area gets a negative Top.
		/// </summary>
		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);
			ensureChildControl();
			Controls[0].Top = (ClientSize.Height - Controls[0].Height) / 2;
		}

		/// <summary>
		/// Only the first call creates the child; later calls see Count &gt; 0 and do nothing, so
		/// every member may call it freely. The casts elsewhere rely on the child staying at index
		/// 0 and being a TopSelectionRootControl.
		/// </summary>
		private void ensureChildControl()
		{
			if (Controls.Count <= 0)
			{
				// The first Top uses the fixed outer height, less the inner height and a further
				// 17, halved; OnClientSizeChanged later replaces it with a value based on the
				// child's real height.
				var topSelectionRootControl = new TopSelectionRootControl
				{
					TabIndex = 0,
					Anchor = AnchorStyles.Top | AnchorStyles.Left,
					Height = DimensionInfos.CoreGlobalInnerControlHeight,
					Left = 0,
					Top = (Height - DimensionInfos.CoreGlobalInnerControlHeight - 17) / 2
				};

				// Each handler copies the event field to a local before the null check, so a
				// handler removed between the check and the call cannot leave a null delegate to
				// invoke.
				topSelectionRootControl.PlusClick += delegate(object sender, EventArgs args)
				{
					var tmp = PlusClick;
					if (tmp!=null)
					{
						tmp(this, args);
					}
				};
				// The same args instance is passed on, so a Cancel set by a subscriber is visible
				// on that object to the child once the handlers return.
				topSelectionRootControl.SelectedHeaderItemChanging += delegate(object sender, SelectedTabItemChangingEventArgs args)
				{
					var tmp = SelectedHeaderItemChanging;
					if (tmp != null)
					{
						tmp(this, args);
					}
				};
				topSelectionRootControl.RightClickOnItem += delegate(object sender, RightClickOnItemEventArgs args)
				{
					var tmp = RightClickOnItem;
					if (tmp != null)
					{
						tmp(this, args);
					}
				};
				topSelectionRootControl.SelectedHeaderItemChanged += delegate(object sender, SelectedTabItemChangedEventArgs args)
				{
					var tmp = SelectedHeaderItemChanged;
					if (tmp != null)
					{
						tmp(this, args);
					}
				};
				// The child's arguments are dropped here and EventArgs.Empty is sent instead.
				topSelectionRootControl.NeedUpdateUI += delegate
				{
					var tmp = NeedUpdateUI;
					if (tmp != null)
					{
						tmp(this, EventArgs.Empty);
					}
				};

				// Adding the child makes Controls.Count 1, which stops any further creation.
				Controls.Add(topSelectionRootControl);
			}
		}

		/// <summary>
		/// Both accessors ignore stored and assigned values in favour of the skin colour, and the
		/// attributes hide the property from the designer and serialization.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Color BackColor
		{
			get
			{
				return SkinHelper.TextTabsImageEditingDimensions.BackColor;
			}
			set
			{
				base.BackColor = SkinHelper.TextTabsImageEditingDimensions.BackColor;
			}
		}


		/// <summary>
		/// This hides Control.Height: code holding a Control reference reaches the base property,
		/// while this setter always writes OuterControlTotalHeight.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new int Height
		{
			get
			{
				return DimensionInfos.OuterControlTotalHeight;
			}
			set
			{
				base.Height = DimensionInfos.OuterControlTotalHeight;
			}
		}

		/// <summary>
		/// Together with MaximumSize, only the width can vary, between 10 and 16384 pixels, while
		/// the height stays at OuterControlTotalHeight.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Size MinimumSize
		{
			get
			{
				return new Size(10, DimensionInfos.OuterControlTotalHeight);
			}
			set
			{
				base.MinimumSize = new Size(10, DimensionInfos.OuterControlTotalHeight);
			}
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Size MaximumSize
		{
			get
			{
				return new Size(16384, DimensionInfos.OuterControlTotalHeight);
			}
			set
			{
				base.MaximumSize = new Size(16384, DimensionInfos.OuterControlTotalHeight);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (DesignModeHelper.IsDesignMode)
			{
				// draw a hatched rectangle to indicate that this control gets its
				// back color from its container
				using (var hatchBrush = new HatchBrush(HatchStyle.DashedVertical, SystemColors.ControlDark))
				{
					using (var hatchPen = new Pen(hatchBrush))
					{
						var r = ClientRectangle;
						// Shrinking by one pixel per side keeps the outline inside the client
						// area.
						r.Inflate(-1, -1);
						e.Graphics.DrawRectangle(hatchPen, r);
					}
				}
			}
			else
			{
				// At run time only a one-pixel separator on the last client row is drawn; Bottom -
				// 1 is used because Bottom lies just outside the client area.
				e.Graphics.DrawLine(SkinHelper.GetUntranslatedPen(SkinHelper.AssetManagementImagesDialogSeparatorColor), new Point(ClientRectangle.Left, ClientRectangle.Bottom - 1), new Point(ClientRectangle.Right, ClientRectangle.Bottom - 1));
			}
		}

		/// <summary>
		/// The child must already exist, because Controls[0] is used here without
		/// ensureChildControl. A child that fits is centred, e.g. width 300 in a client width of
		/// 500 gives Left 100; a wider child is placed at 0.
		/// </summary>
		internal void CheckRepositionRedrawChildAfterCountChange()
		{
			if (Controls[0].Width<=ClientSize.Width)
			{
				Controls[0].Left = (ClientSize.Width - Controls[0].Width) / 2;
			}
			else
			{
				Controls[0].Left = 0;
			}
			// Invalidate(true) includes the child, and Update paints at once instead of waiting
			// for the next paint message.
			Invalidate(true);
			Update();
		}
	}

	/// <summary>
	/// As a CancelEventArgs this lets a handler set Cancel; all other values are fixed in the
	/// constructor.
	/// </summary>
	public class RightClickOnItemEventArgs : System.ComponentModel.CancelEventArgs
	{
		public int Index { get; private set; }
		public BaseTabItemInfo Item { get; private set; }
		public MouseButtons Buttons { get; private set; }
		public Point ScreenPos { get; private set; }

		public RightClickOnItemEventArgs(int index, BaseTabItemInfo item, MouseButtons buttons, Point screenPos)
		{
			Index = index;
			Item = item;
			Buttons = buttons;
			ScreenPos = screenPos;
		}
	}
	/// <summary>
	/// Unlike the changing args, these cannot be cancelled; Pos is nullable and may carry no
	/// position.
	/// </summary>
	public class SelectedTabItemChangedEventArgs : EventArgs
	{
		public BaseTabItemInfo PreviouslySelectedItem { get; private set; }
		public int Index { get; private set; }
		public BaseTabItemInfo SelectedItem { get; private set; }
		public MouseButtons Buttons { get; private set; }
		public Point? Pos { get; private set; }

		public SelectedTabItemChangedEventArgs(BaseTabItemInfo previouslySelectedItem, int index, BaseTabItemInfo selectedItem, MouseButtons buttons, Point? pos)
		{
			PreviouslySelectedItem = previouslySelectedItem;
			Index = index;
			SelectedItem = selectedItem;
			Buttons = buttons;
			Pos = pos;
		}
	}
	/// <summary>
	/// Handlers receive this before the change and can veto it through Cancel.
	/// </summary>
	public class SelectedTabItemChangingEventArgs : System.ComponentModel.CancelEventArgs
	{
		public BaseTabItemInfo PreviouslySelectedItem { get; private set; }
		public int Index { get; private set; }
		public BaseTabItemInfo NewSelectedItem { get; private set; }
		public MouseButtons Buttons { get; private set; }
		public Point? Pos { get; private set; }

		public SelectedTabItemChangingEventArgs(BaseTabItemInfo previouslySelectedItem, int index, BaseTabItemInfo newSelectedItem, MouseButtons buttons, Point? pos)
		{
			PreviouslySelectedItem = previouslySelectedItem;
			Index = index;
			NewSelectedItem = newSelectedItem;
			Buttons = buttons;
			Pos = pos;
		}
	}

}
