/*
 * View info for a button edit. It indents the text by MyTextSideIndent pixels and paints buttons
 * with MyButtonEditSkinEditorButtonPainter outside design mode. It uses a custom border painter
 * when its provider supplies non-empty border skin info. The single-argument constructor leaves
 * the provider null, so such an instance always uses the default border painter.
 */
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;

namespace SolsaRel.Skinning.CustomButtonEdit
{
    public class MyButtonEditViewInfo : ButtonEditViewInfo
    {
        private readonly IMyBorderSkinInfoProvider _skinInfoProvider;

        internal const int MyTextSideIndent = 4;

        public MyButtonEditViewInfo(RepositoryItem item, IMyBorderSkinInfoProvider skinInfoProvider) : base(item)
        {
            _skinInfoProvider = skinInfoProvider;
        }

        public MyButtonEditViewInfo(RepositoryItem item) : base(item)
        {
        }

        protected override Rectangle CalcMaskBoxRect(Rectangle content, ref Rectangle rect)
        {
            // The content box moves right by MyTextSideIndent and narrows by the same amount, so
            // its right edge stays put. For example, (2,3,100,20) becomes (6,3,96,20) before the
            // base computes the mask box.
            Point offset = content.Location;
            
            content.Location = new Point(offset.X + MyTextSideIndent, content.Location.Y);           //Относительный нуль всегда скакал 

            content.Width -= MyTextSideIndent;

            return base.CalcMaskBoxRect(content, ref rect);
        }

        protected override DevExpress.XtraEditors.Drawing.EditorButtonPainter CreateButtonPainter()
        {
            if (DesignModeHelper.IsDesignMode) return base.CreateButtonPainter();
            return new MyButtonEditSkinEditorButtonPainter(LookAndFeel.ActiveLookAndFeel);
        }

        protected override BorderPainter GetDefaultSkinBorderPainter(ISkinProvider provider)
        {
            // The null check comes before reading BorderSkinInfo. The custom painter is used only
            // outside design mode with a provider whose border info is not empty.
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
