/*
 * Repository item for MyLargeTextEdit. It registers the editor with DevExpress and, outside the
 * designer, creates MyLargeTextEditViewInfo with the owning editor as the border skin provider.
 * The static constructor runs Register, and UserRepositoryItem names the same method.
 */
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;
namespace SolsaRel.Skinning.CustomTextEdit.Large
{
    [UserRepositoryItem("Register")]
    public class RepositoryItemMyLargeTextEdit : RepositoryItemTextEdit
    {
        internal const string EditorName = "MyLargeTextEdit";

        public override DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo()
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return base.CreateViewInfo();
            }
            else
            {
                // OwnerEdit is cast directly: an owner that does not implement
                // IMyBorderSkinInfoProvider throws, and a null owner becomes a null provider,
                // which leads to the stock border.
                return new MyLargeTextEditViewInfo(this, (IMyBorderSkinInfoProvider)this.OwnerEdit);
            }
        }


        static RepositoryItemMyLargeTextEdit() { Register(); }

        public static void Register()
        {
            // Maps the editor name to the editor, repository item, view info and painter types.
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(EditorName, typeof(MyLargeTextEdit),
                typeof(RepositoryItemMyLargeTextEdit), typeof(DevExpress.XtraEditors.ViewInfo.TextEditViewInfo),
                new TextEditPainter(), true, null));
        }

        public override string EditorTypeName
        {
            get
            {
                return RepositoryItemMyLargeTextEdit.EditorName;
            }
        }

    }
}
