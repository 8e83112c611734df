/*
 * Tags an exception's Data dictionary with hints for showing it in a message box: a possible flag,
 * the icon and button names as strings, and a force-main-form flag.
 */
using System;
using System.Windows.Forms;

namespace NorvoFen.Upgrading.ClientLibrary.Helper
{
    public static class LocalMessageExceptionBoxHelper
    {
        public static void MarkAsMessageBoxPossible(Exception exception, MessageBoxIcon icon, MessageBoxButtons buttons, bool forceMainForm)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            // Setting through the indexer overwrites earlier values under the same keys, so
            // marking twice keeps the last settings. Enums are stored as names such as "Warning".
            exception.Data["messageBox.possible"] = true;
            exception.Data["messageBox.icon"] = icon.ToString();
            exception.Data["messageBox.buttons"] = buttons.ToString();
            exception.Data["messageBox.forceMainForm"] = forceMainForm;
        }
    }
}
