/*
 * What a lock guards, with fixed numbers; None is 5, between Asset and Paragraph.
 */
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Locking
{
	public enum LockGuardingType
	{
		Page = 0x00,
		Article = 0x01,
		Asset = 0x03,

		None = 0x05,

		Paragraph = 0x06,
		ParagraphColumn = 0x07,
		Container = 0x08
	}
}
