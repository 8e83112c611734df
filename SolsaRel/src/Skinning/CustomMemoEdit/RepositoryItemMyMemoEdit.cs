/*
 * Registers a memo editor named "MyMemoEdit" with the editor registry, binding the MyMemoEdit
 * control, this repository item, the stock MemoEditViewInfo and a MyMemoEditPainter. The static
 * constructor calls Register before the type is first used. Each editor instance's view info
 * receives the owning edit as its border skin provider.
 */
using DevExpress.Accessibility;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomMemoEdit
{
    [UserRepositoryItem("Register")]
    public class RepositoryItemMyMemoEdit : RepositoryItemMemoEdit
    {
        static RepositoryItemMyMemoEdit()
        {
            // Runs once, before the first instance is created or a static member is used.
            Register();
        }

        public RepositoryItemMyMemoEdit()
        {
        }

        public static void Register()
        {
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(EditorName, typeof(MyMemoEdit), typeof(RepositoryItemMyMemoEdit), typeof(MemoEditViewInfo), new MyMemoEditPainter(), true, null));
        }

        internal const string EditorName = "MyMemoEdit";

        /// <summary>
        /// Must match the name passed to EditorClassInfo in Register so the registry maps this item
        /// to its editor.
        /// </summary>
        public override string EditorTypeName
        {
            get { return EditorName; }
        }

        public override BaseEditViewInfo CreateViewInfo()
        {
            // The cast throws InvalidCastException if the owner edit does not implement
            // IMyBorderSkinInfoProvider.
            return new MyMemoEditViewInfo(this, (Skinning.CustomTextEdit.BorderSkinning.IMyBorderSkinInfoProvider)this.OwnerEdit);
        }

        public override BaseEditPainter CreatePainter()
        {
            // Returns the base painter unchanged.
            var result = base.CreatePainter();
            return result;
        }
    }
}
