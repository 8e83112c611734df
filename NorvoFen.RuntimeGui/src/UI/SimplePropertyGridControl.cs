/*
 * A two-column name/value list built on a list view. The string indexer finds rows by a
 * case-insensitive match on the name and then either updates the row or appends a new one. Both
 * column width settings reach FormHelper.ResizeListViewColumns through SizeListView. That happens
 * when a setting actually changes, once when the control is first created, and on every resize.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Ralvenor.EnterpriseLibrary.Windows.Common;
using Ralvenor.EnterpriseLibrary.Windows.Controls;
using NorvoFen.RuntimeGui;

namespace NorvoFen.RuntimeGui.UI
{
	public class SimplePropertyGridControl : ExtendedListViewControl
	{
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ImageList imageList1;
        private IContainer components;
        private ColumnHeader columnHeader2;

        /// <summary>
        /// These values are handed unchanged to the resize helper. Their setters skip resizing when
        /// the new value equals the current one.
        /// </summary>
        private double column1Width = 0.5;
        private double column2Width = 0.5;

		public SimplePropertyGridControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public string this[string name]
		{
			get
			{
				// This is a linear scan in which the first row whose Text matches (ignoring case)
				// wins. The getter returns null only when no row matches at all.
				foreach (ListViewItem item in Items)
				{
					if (string.Compare(item.Text, name, true) == 0)
					{
						// Every row needs a second subitem here, and rows added by the setter
						// always have one.
						return item.SubItems[1].Text;
					}
				}
				return null;
			}
			set
			{
				foreach (ListViewItem item in Items)
				{
					if (string.Compare(item.Text, name, true) == 0)
					{
						item.SubItems[1].Text = value;
						return;
					}
				}
				// When no row matches, a row is appended with image index 0, the only image keyed
				// in imageList1. For example, setting this["Port"] = "80" and then this["port"] =
				// "81" leaves one row that holds "81".
				ListViewItem lvi = new ListViewItem(new string[] { name, value }, 0);
				Items.Add(lvi);
			}
		}

        public double Column1Width
        {
            get { return column1Width; }
            set
            {
                if (column1Width != value)
                {
                    column1Width = value;
                    SizeListView();
                }
            }
        }

        public double Column2Width
        {
            get { return column2Width; }
            set
            {
                if (column2Width != value)
                {
                    column2Width = value;
                    SizeListView();
                }
            }
        }


        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimplePropertyGridControl));
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Value";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "element.png");
            // 
            // SimplePropertyGridControl
            // 
            this.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.FullRowSelect = true;
            this.GridLines = true;
            this.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.MultiSelect = false;
            this.ShowItemToolTips = true;
            this.SmallImageList = this.imageList1;
            this.View = System.Windows.Forms.View.Details;
            this.ResumeLayout(false);

        }
		#endregion
        private bool onCreateControlCalled;
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // This flag limits the creation-time sizing to the first OnCreateControl call on this
            // instance.
            if (!onCreateControlCalled)
            {
                onCreateControlCalled = true;
                // This applies the width settings once the control exists, since the setters may
                // already have run before creation.
                this.SizeListView();
            }
        }

        private void SizeListView()
        {
            var statSettings = new ListViewSizeOptions();
            // Columns are sized against the full width, with no room reserved for a vertical
            // scroll bar.
            statSettings.SubtractVerticalScrollBarWidth = false;
            FormHelper.ResizeListViewColumns(this, statSettings, column1Width, column2Width);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // The columns are resized before base raises SizeChanged, so handlers already see the
            // updated column widths.
            this.SizeListView();
            base.OnSizeChanged(e);
        }


	}
}
