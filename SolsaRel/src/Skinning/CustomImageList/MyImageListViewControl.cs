/*
 * Hosts a Manina ImageListView that fills the control and hands it to callers through the
 * read-only ListView property, so they configure and fill the list directly. The constructor
 * builds the child layout first and only then applies the border color.
 */
using System.ComponentModel;
using System.Windows.Forms;
using SolsaRel.Skinning.CustomUserControl;
using Font = System.Drawing.Font;

namespace SolsaRel.Skinning.CustomImageList
{
    /// <summary>
    /// Wraps an ImageListView inside a 1 px padding. The back color shows through that padding as a
    /// thin border.
    /// </summary>
    public class MyImageListViewControl : DevExpressXtraUserControlBase
    {
        private IContainer components;
        private Manina.Windows.Forms.ImageListView imageListView;

        public MyImageListViewControl()
        {
            InitializeComponent();

            // The border color is set only outside design mode.
            if (!DesignMode)
                BackColor = SkinHelper.FormElementThinBorderColor;
        }

        /// <summary>
        /// Hidden from the designer and its serialization, so host forms never write the inner
        /// list's settings into their own designer code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Manina.Windows.Forms.ImageListView ListView
        {
            get
            {
                Manina.Windows.Forms.ImageListView l = imageListView;
                return l;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docked Fill inside the 1 px padding, the list takes 207 minus 2 by 235 minus 2, which is
        /// 205 by 233 at 1,1.
        /// </summary>
        private void InitializeComponent()
        {
            this.imageListView = new Manina.Windows.Forms.ImageListView();
            this.SuspendLayout();
            // 
            // imageListView
            // 
            this.imageListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.imageListView.ColumnHeaderFont = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.imageListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imageListView.GroupHeaderFont = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.imageListView.Location = new System.Drawing.Point(1, 1);
            this.imageListView.Name = "imageListView";
            this.imageListView.PersistentCacheSize = 100;
            this.imageListView.Size = new System.Drawing.Size(205, 233);
            this.imageListView.TabIndex = 0;
            // 
            // MyImageListControl
            // 
            this.Appearance.Font = new global::System.Drawing.Font("Segoe UI", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.imageListView);
            this.Name = "MyImageListControl";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(207, 235);
            this.ResumeLayout(false);

        }
    }
}
