/*
 * Registers a bread-crumb editor type with the DevExpress editor registry under a fixed name and
 * provides its repository settings. The static constructor calls Register, so registration happens
 * on first use of the class. Register ties the edit control, this repository item, the view info
 * type and a painter instance to that name. At runtime the item builds a custom view info that
 * reads border-skin data from the owning edit, and it creates a custom item collection. In design
 * mode it falls back to the standard view info.
 */
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.Skinning.CustomComboBoxEdit;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
    /// <summary>
    /// BreadCrumbEdit-Controlwrapper.
    /// </summary>
    public class RepositoryItemMyBreadCrumbEdit : RepositoryItemBreadCrumbEdit
    {
        /// <summary>
        /// Eindeutiger Name des Editor-Typs
        /// </summary>
        internal const string EditorName = "MyBreadCrumbEdit";

        #region CreateViewInfo

        public override BaseEditViewInfo CreateViewInfo()
        {
            // do not apply skinning during design mode
            if (DesignModeHelper.IsDesignMode)
            {
                // The designer gets the unmodified base view info, so no custom skinning code runs
                // there.
                return base.CreateViewInfo();
            }

            // OwnerEdit is cast through object to the border-skin provider interface. A non-null
            // owner that does not implement that interface makes this cast throw
            // InvalidCastException.
            return new MyBreadCrumbEditViewInfo(this, (IMyBorderSkinInfoProvider)(object)OwnerEdit);
        }

        #endregion

        #region Ctor, Registration

        static RepositoryItemMyBreadCrumbEdit()
        {
            // Running Register here ties the registration to the first use of this class.
            Register();
        }

        /// <summary>
        /// Registriert das Control bei DevExpress.
        /// </summary>
        public static void Register()
        {
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(EditorName,
                typeof(MyBreadCrumbEdit), typeof(RepositoryItemMyBreadCrumbEdit),
                typeof(MyBreadCrumbEditViewInfo), new MyBreadCrumbEditPainter(), true, null));
        }

        /// <summary>
        /// Gibt den Namen des Editor-Typs (als registrierter eindeutiger Name)
        /// für DevExpress-Controls zurück.
        /// </summary>
        public override string EditorTypeName
        {
            // Returning the registered name links this repository item to the entry that Register
            // adds.
            get { return EditorName; }
        }

        #endregion

        protected override ComboBoxItemCollection CreateItemCollection()
        {
            return new MyComboBoxItemCollection(this);
        }
    }
}
