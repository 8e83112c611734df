/*
 * Registers a custom date editor under the name "MyDateEdit" and, outside design mode, gives it
 * MyDateEditViewInfo layouts that receive the owning editor as their border skin provider. The
 * static constructor calls Register when the type is first used.
 */
namespace SolsaRel.Skinning.CustomDateEdit
{
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraEditors.ViewInfo;
    using DevExpress.XtraEditors.Drawing;
    using CustomTextEdit.BorderSkinning;
    using CustomDropDownButton.Normal;
    using DevExpress.XtraEditors.Registrator;

    [UserRepositoryItem("Register")]
    public class RepositoryItemMyDateEdit : RepositoryItemDateEdit
    {
        internal const string EditorName = "MyDateEdit";

        public override BaseEditViewInfo CreateViewInfo()
        {
            if (DesignModeHelper.IsDesignMode)
                return base.CreateViewInfo();
            // OwnerEdit is cast to IMyBorderSkinInfoProvider, so the owning editor must implement
            // that interface; in design mode the stock view info is returned and the cast does not
            // happen.
            return new MyDateEditViewInfo(this, (IMyBorderSkinInfoProvider)OwnerEdit);
        }

        static RepositoryItemMyDateEdit()
        {
            Register();
        }

        public static void Register()
        {
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(EditorName, typeof(MyDateEdit), typeof(RepositoryItemMyDateEdit), typeof(DateEditViewInfo), new ButtonEditPainter(), true));
        }

        public override string EditorTypeName { get { return EditorName; } }
    }
}
