/*
 * Turns a DevExpress ListBoxControl into a navigation list for the pages of a tab control. Each
 * item is drawn with a selected or hover arrow image and its text is taken from its page.
 * BindToTabControl rebuilds the items from the visible pages and links the two controls: choosing
 * an item selects its page, and changing the page moves the list selection. The _ignoreChange and
 * _ownOrigin flags stop these two paths from feeding each other. Binding also adds Ctrl+Tab,
 * Ctrl+Shift+Tab and Alt+1..9 page switching through the owning form, and raises InitializeTabPage
 * the first time each page is about to be shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraTab;
using DevExpress.XtraTab.Drawing;
using SolsaRel.General;
using SolsaRel.Skinning.CustomForm;
using SolsaRel.Skinning.CustomGroup;
using SolsaRel.Skinning.CustomTabControl;
using SolsaRel.Specialized.Custom;

namespace SolsaRel.Skinning.CustomListBox.ArrowImage
{
	/// <summary>
	/// The background comes from the skin, and items take their height from the selected-item
	/// image.
	/// </summary>
	public class MyArrowImageListBoxControl : ListBoxControl
	{
		private readonly System.Drawing.Image _cacheForSelectedItemImage;
		private readonly System.Drawing.Image _cacheForHoverItemImage;
		private readonly List<XtraTabPage> _shownTabPages = new List<XtraTabPage>();
		/// <summary>
		/// Index of the item under the mouse, or -1 when there is none; OnMouseMove sets it and
		/// OnDrawItem reads it.
		/// </summary>
		private int _hoverIndex = -1;

		public MyArrowImageListBoxControl()
		{
			DrawItem += OnDrawItem;
			MeasureItem += OnMeasureItem;
			_cacheForSelectedItemImage = SkinningResourcesHolder.X03;
			_cacheForHoverItemImage = SkinningResourcesHolder.X04;
		}

		/// <summary>
		/// List item that wraps one tab page; the list draws its ToString() as the item text.
		/// </summary>
		private class TabListItemInfo
		{
			public XtraTabPage TabPage { get; set; }

			/// <summary>
			/// A page whose first control is a MyGroupControlForArrowDialogs is labeled by that
			/// group's string Tag, or by its Text if the Tag is empty. Otherwise the page's own
			/// Text is used. In either case a doubled ampersand becomes one, so "Save &amp;&amp;
			/// Load" shows as "Save &amp; Load".
			/// </summary>
			public override string ToString()
			{
				if (TabPage.Controls.Count > 0 && TabPage.Controls[0] is MyGroupControlForArrowDialogs)
				{
					Control groupControl = TabPage.Controls[0];
					string tag = groupControl.Tag as string;
					if (string.IsNullOrEmpty(tag))
						tag = groupControl.Text;
					return tag.Replace("&&", "&");
				}
				return TabPage.Text.Replace("&&", "&");
			}
		}

		[Description("Fired before a tab page is added to the list view. Use this event to omit certain pages from being visible in the list.")]
		public event EventHandler<WantPutTabPageToNavigationListViewEventArgs> WantPutTabPageToNavigationListView;

		private void OnWantPutTabPageToNavigationListView(WantPutTabPageToNavigationListViewEventArgs args)
		{
			var handler = WantPutTabPageToNavigationListView;
			if (handler != null)
				handler(this, args);
		}
		
		/// <summary>
		/// _ignoreChange makes SelectedIndexChanged skip driving the tab control while this class
		/// sets the selection itself. _ownOrigin makes SelectedPageChanged skip updating the list
		/// while the list is driving the tab control.
		/// </summary>
		bool _ignoreChange;
		bool _ownOrigin;

		/// <summary>
		/// Pushes the list selection to the tab control; with no selected item it falls back to
		/// page index 0.
		/// </summary>
		protected void RefreshTabNavigationFromSelection(
			XtraTabControl tabControl, 
			ListBoxControl listControl)
		{
			_ownOrigin = true;

			if (listControl.SelectedItem == null)
			{
				tabControl.SelectedTabPageIndex = 0;
			}
			else
			{
				TabListItemInfo item = (TabListItemInfo) listControl.SelectedItem;
				tabControl.SelectedTabPage = item.TabPage;
			}
			
			_ownOrigin = false;
		}

		/// <summary>
		/// Can be called again to rebuild the items. Handlers are attached only on the first call,
		/// and later calls keep using them, which refer to the first call's tabControl.
		/// </summary>
		public void BindToTabControl(MyHelperXtraTabControl tabControl)
		{
			using (var watch = new ControlRedrawPauser(this, true))
			{
				// Remembered so a rebind keeps the same row selected when that index still exists.
				int previousIndex = this.SelectedIndex;

				_ignoreChange = true;
				Items.Clear();
				this.SelectedIndex = -1;

				foreach (XtraTabPage page in tabControl.TabPages)
				{
					bool wantVisible = page.PageVisible;
					
					WantPutTabPageToNavigationListViewEventArgs ar = new WantPutTabPageToNavigationListViewEventArgs(page);
					// The event is raised only for pages whose PageVisible is true, so hidden
					// pages never reach handlers and never become items.
					if (wantVisible)
						OnWantPutTabPageToNavigationListView(ar);
					
					if (wantVisible && !ar.Cancel)
					{
						Items.Add(new TabListItemInfo{ TabPage = page });
					}
				}

				if (!_wasBoundBefore)
				{
					this.SelectedIndexChanged += delegate
					{
						if (!_ignoreChange)
						{
							RefreshTabNavigationFromSelection(tabControl, this);
						}
					};
					
					ConnectTabControlInitializingEvents(tabControl);
				}
				
				tabControl.TabStop = false;
				
				if (!_wasBoundBefore)
				{
					tabControl.KeyDown += delegate(object sender, KeyEventArgs e)
						{
							// We need to prevent Control+Tab to reach the tab control, 
							// because it would cause an extra switching of tabs.
							if (e.KeyCode == Keys.Tab && e.Control)
							{
								e.Handled = true;
							}
						};
				}

				MyXtraForm capturingForm = tabControl.FindForm() as MyXtraForm;
				if (capturingForm != null)
				{
					// do not register extra handlers in the case of rebinding
					if (!_wasBoundBefore)
					{
						capturingForm.WantProcessDialogKey +=
							delegate(object sender, WantProcessDialogKeyEventArgs e)
							{
								// Keys.LButton | Keys.Back has the numeric value of Keys.Tab (1 |
								// 8 = 9), so this test matches Ctrl+Tab. It moves one page forward
								// and wraps from the last page to 0.
								if (e.KeyData == (Keys.LButton | Keys.Back | Keys.Control))
								{
									// forward ctrl+tab
									var wantSelIndex = tabControl.SelectedTabPageIndex + 1;
									if (wantSelIndex >= tabControl.TabPages.Count)
										wantSelIndex = 0;
									// With zero pages wantSelIndex stays 0 and fails this check,
									// so the key is not consumed.
									if (wantSelIndex >= 0 && wantSelIndex < tabControl.TabPages.Count)
									{
										tabControl.SelectedTabPageIndex = wantSelIndex;
										e.Result = true;
										return;
									}
								}
								else if (e.KeyData ==(Keys.Back | Keys.Shift  | Keys.Control | Keys.LButton))
								{
									// backward ctrl+tab, i.e. "ctrl+shift+tab"
									var wantSelIndex = tabControl.SelectedTabPageIndex - 1;
									// Wraps backward. With 3 pages and page 0 selected, -1 becomes
									// 2; with no pages it becomes -1 and the range check below
									// rejects it.
									if (wantSelIndex < 0 )
										wantSelIndex = tabControl.TabPages.Count - 1;
									if (wantSelIndex >= 0 && wantSelIndex < tabControl.TabPages.Count)
									{
										tabControl.SelectedTabPageIndex = wantSelIndex;
										e.Result = true;
										return;
									}
								}
								else if (e.KeyData >= (Keys.Alt | Keys.D1) && e.KeyData <= (Keys.Alt | Keys.D9))
								{
									// set alt+# tab
									var wantSelIndex = ((int)(e.KeyData & Keys.KeyCode))  - 48 /* code of 0 */ - 1;
									if (wantSelIndex >= 0 && wantSelIndex < tabControl.TabPages.Count)
									{
										// Reselecting the current page is not reported as handled.
										if (wantSelIndex != tabControl.SelectedTabPageIndex)
										{
											tabControl.SelectedTabPageIndex = wantSelIndex;
											e.Result = true;
										}
									}
								}
							};
					}
				}

				// If the old index no longer fits, the first item is selected, or none when the
				// list is empty.
				if (previousIndex >= 0 && previousIndex < this.ItemCount)
				{
					this.SelectedIndex = previousIndex;
				}
				else
				{
					if (this.ItemCount > 0)
					{
						this.SelectedIndex = 0;
					}
					else
					{
						this.SelectedIndex = -1;
					}
				}
				
				if (!_wasBoundBefore)
				{
					tabControl.SelectedPageChanged += delegate(object sender, TabPageChangedEventArgs e)
					{
						if (!_ownOrigin)
						{
							letListFollowTab(e.Page);
						}
					};
				}
				// Reset only after the selection above is restored, so restoring it does not
				// navigate the tab control.
				_ignoreChange = false;
			}

			_wasBoundBefore = true;
		}

		private void letListFollowTab(XtraTabPage page)
		{
			foreach (TabListItemInfo ti in Items)
			{
				if (ti.TabPage == page)
				{
					// Guarded so that following the tab does not set the tab control again through
					// SelectedIndexChanged.
					_ignoreChange = true;
					this.SelectedItem = ti;
					_ignoreChange = false;
					break;
				}
			}
		}

		bool _wasBoundBefore;

		[Description("Fired before a tab page is shown for the very first time.")]
		public event EventHandler<InitializeTabPageEventArgs> InitializeTabPage;

		private void OnInitializeTabPage(InitializeTabPageEventArgs args)
		{
			var handler = InitializeTabPage;
			if (handler != null)
				handler(this, args);
		}

		protected void ConnectTabControlInitializingEvents(XtraTabControl tabControl)
		{
			// _shownTabPages records which pages have already been initialized, so each page
			// raises InitializeTabPage at most once, before the first change to it.
			tabControl.SelectedPageChanging += delegate(object sender, TabPageChangingEventArgs e)
			{
				if (!_shownTabPages.Contains(e.Page))
				{
					_shownTabPages.Add(e.Page);
					OnInitializeTabPage(new InitializeTabPageEventArgs(e.Page));
				}
			};
		}

		private void OnMeasureItem(object sender, MeasureItemEventArgs e)
		{
			// Every row is as tall as the selected-item image, so that image fills a row without
			// vertical stretching.
			e.ItemHeight = _cacheForSelectedItemImage.Height;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			BaseListBoxViewInfo viewInfo = (BaseListBoxViewInfo) GetViewInfo();
			Point pt = new Point(e.X, e.Y);
			BaseListBoxViewInfo.ItemInfo hi = viewInfo.GetItemInfoByPoint(pt);
			_hoverIndex = hi != null ? hi.Index : -1;
			// Redraws on every mouse move, even when the hovered index has not changed.
			Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (_hoverIndex != -1)
			{
				_hoverIndex = -1;
				Invalidate();
			}
		}
		
		private void OnDrawItem(object sender, ListBoxDrawItemEventArgs e)
		{
			// Selection wins over hover; a row that is both gets the selected image.
			bool wantHighlight = e.State.HasFlag(DrawItemState.Selected);
			bool wantHover = e.Index >= 0 && e.Index == _hoverIndex;

			if (wantHighlight)
			{
				ScaledImageDrawHelper.DrawImage(e.Graphics, _cacheForSelectedItemImage, new Padding(4, 4, 20, 4), e.Bounds, null);
			}
			else if (wantHover)
			{
				ScaledImageDrawHelper.DrawImage(e.Graphics, _cacheForHoverItemImage, new Padding(4, 4, 20, 4), e.Bounds, null);
			}
			else
			{
				e.Graphics.FillRectangle(SkinHelper.GetUntranslatedBrush(BackColor), e.Bounds);
			}
			
			// Offset moves the rectangle 10 px up, and subtracting -10 makes it 10 px taller, so
			// the bottom edge stays put. Bounds (0,0,200,40) become (16,-10,168,50), which raises
			// the vertically centered text by 5 px.
			Rectangle textRect = e.Bounds;
			textRect.Offset(16, -10);
			textRect.Width -= 16 * 2;
			textRect.Height -= -10;
            e.Graphics.DrawString( 
				e.Item.ToString(),
				SkinHelper.ArrowImageListBoxFont,
				SkinHelper.GetUntranslatedBrush(wantHighlight || wantHover ? SkinHelper.ArrowImageListBoxArrowTextColor : SkinHelper.ArrowImageListBoxTextColor),
				textRect,
				new StringFormat { LineAlignment = StringAlignment.Center});
			
			// Tells the list box that the item is fully painted here.
			e.Handled = true;
		}

		protected override BaseStyleControlViewInfo CreateViewInfo()
		{
			return new MyArrowImageListBoxControlViewInfo(this);
		}

		protected override BaseControlPainter CreatePainter()
		{
			return new MyArrowImageListBoxControlPainter();
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();
			if (!DesignModeHelper.IsDesignMode)
			{
				BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
				// needed inasmuch as otherwise a gray border is shown at the bottom.
				// Probably it's caused by stretching the control so that
				// item height is smaller than the control height.
				this.BackColor = SkinHelper.ArrowImageListBoxBackgroundColor;
			}
		}

		/// <summary>
		/// The getter always returns the skin color, and the setter ignores the value it is given.
		/// </summary>
		public override Color BackColor
		{
			get
			{
				return SkinHelper.ArrowImageListBoxBackgroundColor;
			}
			set
			{
				base.BackColor = SkinHelper.ArrowImageListBoxBackgroundColor;
			}
		}
	}
}
