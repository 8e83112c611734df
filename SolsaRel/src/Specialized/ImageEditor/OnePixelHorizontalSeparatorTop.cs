/*
 * A separator panel docked to the top edge with its colour, text, tab stop and size limits pinned.
 * BackColor always reports the skin separator colour, Text is always empty, TabStop is always
 * false, and the size limits report a height of one pixel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Skinning;
using SolsaRel.Specialized.Custom;

namespace SolsaRel.Specialized.ImageEditor
	{
	public class OnePixelHorizontalSeparatorTop : CustomUniColorPanel
		{
		public OnePixelHorizontalSeparatorTop()
			{
			BackColor = SkinHelper.AssetManagementImagesDialogSeparatorColor;
			Dock = DockStyle.Top;
			}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override Color BackColor
			{
			get
				{
				return SkinHelper.AssetManagementImagesDialogSeparatorColor;
				}
			set
				{
				base.BackColor = SkinHelper.AssetManagementImagesDialogSeparatorColor;
				}
			}

		public override string Text
			{
			get
				{
				return String.Empty;
				}
			set
				{
				base.Text = String.Empty;
				}
			}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Size MinimumSize
			{
			get
				{
				// The getter always reports 10 by 1, while an assigned value still reaches the
				// base control.
				return new Size(10, 1);
				}
			set
				{

				base.MinimumSize = value;
				}
			}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Size MaximumSize
			{
			get
				{
				// Reports a maximum height of one pixel, and the 16384 width bound leaves the
				// docked width free.
				return new Size(16384, 1);
				}
			set
				{

				base.MaximumSize = value;
				}
			}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new bool TabStop
			{
			get { return false; }
			set { base.TabStop = false; }
			}
		}

	}
