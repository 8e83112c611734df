/*
 * Repository item for MyTextEdit. It registers the editor with DevExpress and, outside the
 * designer, creates MyTextEditViewInfo with the owning editor as the border skin provider. The
 * static constructor runs Register, and UserRepositoryItem names the same method.
 */
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;
namespace SolsaRel.Skinning.CustomTextEdit.Normal
{
    [UserRepositoryItem("Register")]
    public class RepositoryItemMyTextEdit : RepositoryItemTextEdit
    {
        internal const string EditorName = "MyTextEdit";

        public override DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo()
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return base.CreateViewInfo();
            }
            else
            {
                // A null OwnerEdit casts to null and leads to the stock border; an owner that does
                // not implement IMyBorderSkinInfoProvider throws InvalidCastException.
                return new MyTextEditViewInfo(this, (IMyBorderSkinInfoProvider)this.OwnerEdit);
            }
        }



        static RepositoryItemMyTextEdit() { Register(); }

        public static void Register()
        {
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(EditorName, typeof(MyTextEdit),
                typeof(RepositoryItemMyTextEdit), typeof(DevExpress.XtraEditors.ViewInfo.TextEditViewInfo),
                new TextEditPainter(), true, null));
        }

        /// <summary>
        /// Must match the name passed to Register so the registry links this item to its editor.
        /// </summary>
        public override string EditorTypeName
        {
            get
            {
                return RepositoryItemMyTextEdit.EditorName;
            }
        }
    }
}
