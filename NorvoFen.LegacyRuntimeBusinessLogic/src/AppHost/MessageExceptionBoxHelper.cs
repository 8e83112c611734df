/*
 * Tags an exception through its Data dictionary so that a later handler can show it as a message
 * box, and reads those tags back. MarkAsMessageBoxPossible stores a flag with the icon and
 * buttons, IsMessageBoxPossible tests the flag, and ExtractMessageBoxInfos returns the stored
 * pair.
 */
using System;
using System.Windows.Forms;
using NorvoFen.LegacyRuntimeBase.Logging;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.AppHost
{
    public static class MessageExceptionBoxHelper
    {
        public static void MarkAsMessageBoxPossible([NotNull]Exception exception, MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            if (exception == null)
                throw new ArgumentNullException("exception");

            // All three keys are written together, so a set flag means the icon and buttons
            // entries are there for ExtractMessageBoxInfos to cast.
            exception.Data["messageBox.possible"]=true;
            exception.Data["messageBox.icon"] = icon;
            exception.Data["messageBox.buttons"] = buttons;
        }

        public static bool IsMessageBoxPossible(Exception exception)
        {
            return exception!=null && ConvertHelper.ToBoolean(exception.Data["messageBox.possible"]);
        }

        public static bool ExtractMessageBoxInfos(Exception exception, out MessageBoxIcon icon, out MessageBoxButtons buttons)
        {
            if (IsMessageBoxPossible(exception))
            {
                icon=(MessageBoxIcon)exception.Data["messageBox.icon"];
                buttons=(MessageBoxButtons)exception.Data["messageBox.buttons"];
                return true;
            }
            // If the exception is null or was never marked, these defaults are returned with
            // false, and the caller should ignore them.
            icon=MessageBoxIcon.None;
            buttons=MessageBoxButtons.OK;
            return false;
        }
    }
}
