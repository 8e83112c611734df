/*
 * Defines a DevExpress spin editor whose view info insets the text area and, outside design mode,
 * can draw its border with MySkinTextBorderPainter using border skin info from the owning control.
 * RepositoryItemMySpinEdit creates that view info by casting OwnerEdit to
 * IMyBorderSkinInfoProvider, and registers the editor under "MySpinEdit" when the type is first
 * used.
 */
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomSpinEdit {
    public class MySpinEditViewInfo : BaseSpinEditViewInfo {

        internal const int MyTextSideIndent = 4;
        internal const int MyTextSideIndentTop = 3;

        private readonly IMyBorderSkinInfoProvider _skinInfoProvider;

        public MySpinEditViewInfo(RepositoryItem item) : base(item) { }

        public MySpinEditViewInfo(RepositoryItem item, IMyBorderSkinInfoProvider skinInfoProvider) : base(item) {
            _skinInfoProvider = skinInfoProvider;
        }


        /// <summary>
        /// For example, bounds at (0,0) sized 100×20 become (4,3) sized 97×18 before the base
        /// calculation runs.
        /// </summary>
        protected override void CalcContentRect(System.Drawing.Rectangle bounds) {
            var p = bounds.Location;
            bounds.Location = new System.Drawing.Point(p.X + MyTextSideIndent,
                                                       bounds.Location.Y + MyTextSideIndentTop);
            bounds.Width -= MyTextSideIndentTop;
            bounds.Height -= (MyTextSideIndentTop - 1);
            base.CalcContentRect(bounds);
        }

        protected override EditorButtonPainter CreateButtonPainter() {
            return base.CreateButtonPainter();
        }

        /// <summary>
        /// The base painter is used in design mode, when no provider was passed (the one-argument
        /// constructor), or when the provider's border skin info is empty.
        /// </summary>
        protected override BorderPainter GetDefaultSkinBorderPainter(ISkinProvider provider) {
            if (DesignModeHelper.IsDesignMode || _skinInfoProvider == null || _skinInfoProvider.BorderSkinInfo.IsEmpty())
                return base.GetDefaultSkinBorderPainter(provider);
            return new MySkinTextBorderPainter(provider, _skinInfoProvider);
        }
    }

    #region Инфраструктурный код, связанный с регистрацией CustomSpinEdit.
    [UserRepositoryItem("Register")]
    public class RepositoryItemMySpinEdit : RepositoryItemSpinEdit {
        
        internal const string EditorName = "MySpinEdit";

        public override BaseEditViewInfo CreateViewInfo() {
            // A null OwnerEdit casts to null, so the view info falls back to the default border; a
            // non-null owner lacking the interface throws InvalidCastException.
            return DesignModeHelper.IsDesignMode ? base.CreateViewInfo() : new MySpinEditViewInfo(this, (IMyBorderSkinInfoProvider)OwnerEdit);
        }

        /// <summary>
        /// Runs Register once, before the type is first used.
        /// </summary>
        static RepositoryItemMySpinEdit() { Register(); }

        public static void Register() { EditorRegistrationInfo.Default.Editors.Add(
            new EditorClassInfo(EditorName, typeof(MySpinEdit), typeof(RepositoryItemMySpinEdit),
                                         typeof(BaseSpinEditViewInfo), new ButtonEditPainter(), true)); }

        public override string EditorTypeName { get { return EditorName; } }
    }
    #endregion
}
