/*
 * Combinable bit flags, one distinct bit per edge: left, top, right, bottom.
 */
namespace NorvoFen.ImageEditing.Core.Special.ZoomPanBusinessLogic
{
	[System.Flags]
	public enum ZoomBorderProtection
	{
		None = 0,
		Left = 1 << 0,
		Top = 1 << 1,
		Right = 1 << 2,
		Bottom = 1 << 3
	}
}
