/*
 * Repository item for MyButtonEdit. It registers the editor under EditorName when the type is
 * first used. Outside design mode it creates MyButtonEditViewInfo with the owning edit as the
 * border provider. It recolors every button's text whenever the Buttons collection changes.
 */
using System.ComponentModel;
using System.Drawing.Design;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomButtonEdit
{
    [UserRepositoryItem("Register")]
    public class RepositoryItemMyButtonEdit : RepositoryItemButtonEdit
    {
        // the editor name
        internal const string EditorName = "MyButtonEdit";

        public override BaseEditViewInfo CreateViewInfo()
        {
            if (DesignModeHelper.IsDesignMode)
                return base.CreateViewInfo();

            // A null OwnerEdit passes through the cast as null, and the view info then uses the
            // default border. An owner that does not implement the interface makes the cast throw.
            return new MyButtonEditViewInfo(this, (SolsaRel.Skinning.CustomTextEdit.BorderSkinning.IMyBorderSkinInfoProvider)OwnerEdit);
        }

        protected override void OnButtons_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            base.OnButtons_CollectionChanged(sender, e);
            // All buttons are restyled on each change, not only the ones just added.
            foreach (EditorButton button in Buttons)
            {
                button.Appearance.ForeColor = SkinHelper.DialogElementTextColor;
                button.Appearance.Options.UseTextOptions = true;
            }
        }

        /// <summary>
        /// The static constructor runs Register once, before the type is first used.
        /// </summary>
        static RepositoryItemMyButtonEdit()
        {
            Register();
        }

        public static void Register()
        {
            // The registration pairs the editor with the stock ButtonEditViewInfo and
            // ButtonEditPainter; the custom view info comes from CreateViewInfo instead.
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(
                EditorName,
                typeof(MyButtonEdit),
                typeof(RepositoryItemMyButtonEdit),
                typeof(ButtonEditViewInfo),
                new ButtonEditPainter(),
                true,
                null));
        }

        // must be overridden to return a proper name
        public override string EditorTypeName { get { return EditorName; } }
    }
}
