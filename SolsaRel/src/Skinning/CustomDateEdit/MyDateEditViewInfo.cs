/*
 * Lays out the custom date editor and chooses its painters. The content rectangle is inset before
 * the base computes it. Outside design mode, buttons are drawn by the project's button-edit
 * painter, and the border uses a custom skin border painter when a provider with non-empty border
 * skin info was supplied. The provider is fixed at construction and read only when the border
 * painter is requested.
 */
using System.Windows.Forms;
using System.Drawing;


using DevExpress.Data.Filtering;

using DevExpress.Data.Access;

using Padding = System.Windows.Forms.Padding;

using ObjectState = DevExpress.Utils.Drawing.ObjectState;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.Skins;
using System.Drawing.Imaging;
using SolsaRel.Skinning.CustomButtonEdit;
using DevExpress.XtraEditors.Repository;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;

namespace SolsaRel.Skinning.CustomDateEdit
{
    public class MyDateEditViewInfo : DateEditViewInfo
    {
        /// <summary>
        /// Stays null when the one-argument constructor is used, which makes the border fall back
        /// to the base skin painter.
        /// </summary>
        readonly IMyBorderSkinInfoProvider _skinInfoProvider; 
        public MyDateEditViewInfo(RepositoryItem item, IMyBorderSkinInfoProvider skinInfoProvider)
            : base(item)
        {
            this._skinInfoProvider = skinInfoProvider; 
        }

        public MyDateEditViewInfo(RepositoryItem item)
            : base(item)
        {
        }

        internal const int MyTextSideIndent = 4;
        internal const int MyTextSideIndentTop = 3; 

        /// <summary>
        /// Moves the rectangle right by 4 and down by 3, then trims the width by 3 and the height
        /// by 2. Bounds (0,0,100,20) become (4,3,97,18), so the right and bottom edges each end 1
        /// pixel further out.
        /// </summary>
        protected override void CalcContentRect(System.Drawing.Rectangle bounds)
        {
            System.Drawing.Point p = bounds.Location;

            bounds.Location = new Point(p.X + MyTextSideIndent, bounds.Location.Y + MyTextSideIndentTop);

            bounds.Width -= (MyTextSideIndent - 1);
            bounds.Height -= 2; 
            
            base.CalcContentRect(bounds);
        }

        protected override DevExpress.XtraEditors.Drawing.EditorButtonPainter CreateButtonPainter()
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return base.CreateButtonPainter();
            }
            else
            {
                return new MyButtonEditSkinEditorButtonPainter(this.LookAndFeel.ActiveLookAndFeel);
            }
        }

        protected override DevExpress.Utils.Drawing.BorderPainter GetDefaultSkinBorderPainter(DevExpress.Skins.ISkinProvider provider)
        {
            // The conditions are evaluated left to right, so the null test guards the
            // BorderSkinInfo access.
            if (DesignModeHelper.IsDesignMode || _skinInfoProvider == null || _skinInfoProvider.BorderSkinInfo.IsEmpty())
            {
                return base.GetDefaultSkinBorderPainter(provider);
            }
            else
            {
                return new MySkinTextBorderPainter(provider, _skinInfoProvider);
            }
        }
    }
}
