using DevExpress.Skins;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.Utils.Drawing;

namespace SolsaRel.Skinning.CustomButtonEdit
{
	/// <summary>
	/// Editor button painter that swaps the stock skin element for the "RalvenorEditors"-prefixed
	/// one of the same name outside the designer.
	/// </summary>
	public class MyButtonEditSkinEditorButtonPainter : SkinEditorButtonPainter
	{
		public MyButtonEditSkinEditorButtonPainter(ISkinProvider provider) : base(provider)
		{ }

		protected override System.Drawing.Color GetForeColor(EditorButtonObjectInfoArgs e)
		{
			if (DesignModeHelper.IsDesignMode)
				return base.GetForeColor(e);

			// Hot buttons take the text-edit background colour as text colour, so hover inverts
			// the normal dialog text colour.
			System.Drawing.Color color = e.State.HasFlag(ObjectState.Hot) ? SkinHelper.TextEditBackgroundColor : SkinHelper.DialogElementTextColor;
			return color;
		}

		protected override SkinElement GetSkinElement(EditorButtonObjectInfoArgs e, ButtonPredefines kind)
		{
			if (DesignModeHelper.IsDesignMode)
				return base.GetSkinElement(e, kind);

			SkinElement baseSkinElement = base.GetSkinElement(e, kind);
			// The skin must define a "RalvenorEditors" + base element name entry for every button
			// kind drawn; the lookup result is returned without a fallback.
			string skParentSkinName = "RalvenorEditors" + baseSkinElement.ElementName;
			return EditorsSkins.GetSkin(Provider)[skParentSkinName];
		}
	} // class MyButtonEditSkinEditorButtonPainter
}
