/*
 * Registers a custom check editor under the name "MyCheckEdit" with the DevExpress editor
 * registry, and makes its settings object build MyCheckEditViewInfo layouts. The static
 * constructor runs Register the first time the type is touched, so the editor name is known before
 * any instance is created.
 */
namespace SolsaRel.Skinning.CustomCheckEdit
{
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Drawing;
    using DevExpress.XtraEditors.Registrator;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraEditors.ViewInfo;

    [UserRepositoryItem("Register")]
    public class RepositoryItemMyCheckEdit : RepositoryItemCheckEdit
    {
        internal const string EditorName = "MyCheckEdit";

        public override BaseEditViewInfo CreateViewInfo()
        {
            return new MyCheckEditViewInfo(this);
        }

        static RepositoryItemMyCheckEdit()
        {
            Register();
        }

        public static void Register()
        {
            // The registration lists the stock CheckEditViewInfo and CheckEditPainter; the custom
            // layout comes only from CreateViewInfo above.
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(EditorName, typeof(MyCheckEdit), typeof(RepositoryItemMyCheckEdit), typeof(CheckEditViewInfo), new CheckEditPainter(), true));
        }

        public override string EditorTypeName { get { return EditorName; } }
    }
}
