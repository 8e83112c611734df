/*
 * Customizes a DevExpress combo box: a view info that indents the text and swaps in custom button
 * and border painters, a popup list with fixed-height owner-drawn rows, and the repository item
 * that registers the editor and ties these together. The repository item passes its OwnerEdit,
 * cast to IMyBorderSkinInfoProvider, into the view info, and the view info then uses it to choose
 * a skinned border. In design mode the stock view info and painters are used instead.
 */
namespace SolsaRel.Skinning.CustomComboBoxEdit
{
    using System.Drawing;
    using DevExpress.Utils;
    using DevExpress.Utils.Drawing;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Drawing;
    using DevExpress.XtraEditors.Popup;
    using DevExpress.XtraEditors.Registrator;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraEditors.ViewInfo;
    using CustomDropDownButton.Normal;
    using CustomTextEdit.BorderSkinning;

    public class MyComboBoxEditViewInfo : ComboBoxViewInfo
    {
        /// <summary>
        /// Pixels of padding added before the text in the edit box.
        /// </summary>
        internal const int MyTextSideIndent = 4;
        private readonly IMyBorderSkinInfoProvider _skinInfoProvider;

        public MyComboBoxEditViewInfo(RepositoryItem item, IMyBorderSkinInfoProvider skinInfoProvider) : base(item)
        {
            _skinInfoProvider = skinInfoProvider;
        }

        public MyComboBoxEditViewInfo(RepositoryItem item) : base(item)
        {
        }

        /// <summary>
        /// Moves the left edge right by the indent and narrows the box by the same amount, so the
        /// right edge stays put: content X=10, Width=100 becomes X=14, Width=96, still ending at
        /// 110.
        /// </summary>
        protected override Rectangle CalcMaskBoxRect(Rectangle content, ref Rectangle rect)
        {
            var p = content.Location;
            content.Location = new Point(p.X + MyTextSideIndent, content.Location.Y);
            content.Width -= MyTextSideIndent;
            return base.CalcMaskBoxRect(content, ref rect);
        }

        protected override EditorButtonPainter CreateButtonPainter()
        {
            return DesignModeHelper.IsDesignMode ? base.CreateButtonPainter() : new MyComboBoxSkinEditorButtonPainter(LookAndFeel.ActiveLookAndFeel);
        }

        protected override BorderPainter GetDefaultSkinBorderPainter(DevExpress.Skins.ISkinProvider provider)
        {
            // Falls back to the stock border in design mode, when no provider was given (the
            // one-argument constructor leaves it null), or when the provider's border skin info is
            // empty.
            if (DesignModeHelper.IsDesignMode || _skinInfoProvider == null || _skinInfoProvider.BorderSkinInfo.IsEmpty())
                return base.GetDefaultSkinBorderPainter(provider);
            return new MySkinTextBorderPainter(provider, _skinInfoProvider);
        }
    }

    public class MyComboBoxPopupListBox : ComboBoxPopupListBox
    {
        /// <summary>
        /// Every popup row is drawn at this height.
        /// </summary>
        private const int OneItemHeight = 28;

        public MyComboBoxPopupListBox(ComboBoxPopupListBoxForm ownerForm)
            : base(ownerForm)
        {
            DrawItem += onDrawItem;
        }

        protected override BaseStyleControlViewInfo CreateViewInfo()
        {
            return new MyPopupListBoxFormViewInfo(this);
        }

        /// <summary>
        /// The setter ignores the value passed in and writes the constant to the base, so the row
        /// height cannot be changed from outside.
        /// </summary>
        public override int ItemHeight
        {
            get { return OneItemHeight; }
            set { base.ItemHeight = OneItemHeight; }
        }

        /// <summary>
        /// Owner-draws each row: selected or hot rows get the shared highlight colour, others the
        /// appearance back colour, then the item text is drawn in a padded rectangle.
        /// </summary>
        private static void onDrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            var selected = e.State.HasFlag(System.Windows.Forms.DrawItemState.Selected);
            var hotlighted = e.State.HasFlag(System.Windows.Forms.DrawItemState.HotLight);

            e.Graphics.FillRectangle(
                SkinHelper.GetUntranslatedBrush(selected || hotlighted ? SkinHelper.SelectedItemBackgroundColor : e.Appearance.BackColor), 
                e.Bounds);

            // Text area: shifted 6 px right and 1 px up, narrowed by 12 px (6 px each side), and
            // made 1 px taller; bounds (0,0,200,28) become (6,-1,188,29).
            var r = e.Bounds;
            r.Offset(6, -1);
            r.Width -= 2*6;
            r.Height -= -1;

            e.Cache.DrawString(
                e.Item.ToString(), 
                e.Appearance.Font, 
                SkinHelper.GetUntranslatedBrush(e.Appearance.ForeColor), 
                r, 
                e.Appearance.GetStringFormat());
            // Marks the row as drawn so the list box skips its default item painting.
            e.Handled = true;
        }
    }

    [UserRepositoryItem("Register")]
    public class RepositoryItemMyComboBoxEdit : RepositoryItemComboBox
    {
        internal const string EditorName = "MyComboBoxEdit";

        public override BaseEditViewInfo CreateViewInfo()
        {
            if (DesignModeHelper.IsDesignMode)
                return base.CreateViewInfo();
            // The cast needs OwnerEdit to implement IMyBorderSkinInfoProvider; if it is null the
            // view info gets a null provider and draws the stock border.
            return new MyComboBoxEditViewInfo(this, (IMyBorderSkinInfoProvider)OwnerEdit);
        }

        static RepositoryItemMyComboBoxEdit()
        {
            Register();
        }

        public static void Register()
        {
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(EditorName, typeof(MyComboBoxEdit), typeof(RepositoryItemMyComboBoxEdit), typeof(ComboBoxViewInfo), new ButtonEditPainter(), true));
        }

        public override string EditorTypeName { get { return EditorName; } }

        /// <summary>
        /// Items are held in MyComboBoxItemCollection instead of the default collection.
        /// </summary>
        protected override ComboBoxItemCollection CreateItemCollection()
        {
            return new MyComboBoxItemCollection(this);
        }
    }
}
