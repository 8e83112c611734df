/*
 * Tags exceptions through their Data dictionary so a later handler can decide whether to show one
 * as a message box, and with which icon and buttons. MarkAsMessageBoxPossible writes a flag plus
 * the icon and buttons. ExtractMessageBoxInfos reads the icon and buttons back only when
 * IsMessageBoxPossible finds the flag.
 */
using System;
using JetBrains.Annotations;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Logging;

namespace NorvoFen.RuntimeBusinessLogic.AppHost
{
	public static class MessageExceptionBoxHelper
	{
		public static void MarkAsMessageBoxPossible([NotNull] Exception exception, MessageBoxIcon icon, MessageBoxButtons buttons)
		{
			if (exception == null)
			{
				throw new ArgumentNullException("exception");
			}

			exception.Data["messageBox.possible"] = true; // <- no locaization
			exception.Data["messageBox.icon"] = icon; // <- no locaization
			exception.Data["messageBox.buttons"] = buttons; // <- no locaization
		}

		public static void MarkAsMustUpgradeManually(Exception exception) => exception.Data["upgrader.mustUpgradeManually"] = true;

		public static bool IsMessageBoxPossible(Exception exception)
		{
			return exception != null && ConvertHelper.ToBoolean(exception.Data["messageBox.possible"]) // <- no locaization
				;
		}

		public static bool ExtractMessageBoxInfos(Exception exception, out MessageBoxIcon icon, out MessageBoxButtons buttons)
		{
			if (IsMessageBoxPossible(exception))
			{
				icon = (MessageBoxIcon) exception.Data["messageBox.icon"]; // <- no locaization
				buttons = (MessageBoxButtons) exception.Data["messageBox.buttons"]; // <- no locaization

				return true;
			}

			// These defaults are returned for a null or unmarked exception, so callers should
			// check the return value rather than the out values.
			icon = MessageBoxIcon.None;
			buttons = MessageBoxButtons.OK;

			return false;
		}
	}
}
