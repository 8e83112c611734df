/*
 * Bit flags selecting page item categories; each member is a distinct power of two, so values
 * combine with bitwise OR.
 */
using System;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;


using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.StylesCaching
{
	[Flags]
	public enum PageItemSelectCategoryType
	{
		Article = 1,
		Database = 2,
		Form = 4,
		Widget = 8,
		/// <summary>
		/// Sum of the four distinct bits, 1+2+4+8 = 15, which equals OR-ing them all together.
		/// </summary>
		All = Article + Database + Form + Widget
	}
}
