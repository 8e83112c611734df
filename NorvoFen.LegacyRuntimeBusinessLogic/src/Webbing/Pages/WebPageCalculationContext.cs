/*
 * Says whether a page calculation is done for the GUI or for an object.
 */
using System;
using System.Windows.Forms;

using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	public enum WebPageCalculationContext
	{
		Gui,
		Object
	}
}
