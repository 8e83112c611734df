/*
 * Attaches flags to exceptions through Exception.Data and reads them back, so that a handler can
 * decide whether to show a message box or demand a manual upgrade. The Mark methods write
 * string-valued entries. The query methods search the whole InnerException chain, so a flag set on
 * an inner exception is still found after wrapping. ExtractMessageBoxInfos turns the stored names
 * back into MessageBoxIcon, MessageBoxButtons and a bool.
 */
using System;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Gui
{
    /// <summary>
    /// Helper methods for <see cref="MessageBox"/> 
    /// </summary>
    public static class MessageExceptionBoxHelper
    {
        #region Methods

        /// <summary>
        /// Enum and bool values are stored as their names, for example "Warning" or "True", and
        /// parsed back in ExtractMessageBoxInfos. Marking the same exception again overwrites the
        /// earlier values.
        /// </summary>
        public static void MarkAsMessageBoxPossible(Exception exception, MessageBoxIcon icon, MessageBoxButtons buttons, bool forceMainForm = false)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            exception.Data["messageBox.possible"] = true;
            exception.Data["messageBox.icon"] = icon.ToString();
            exception.Data["messageBox.buttons"] = buttons.ToString();
            exception.Data["messageBox.forceMainForm"] = forceMainForm.ToString();
        }

        /// <summary>
        /// This flag is independent of the message-box flags and is read only by
        /// MustUpgradeManually.
        /// </summary>
        public static void MarkAsMustUpgradeManually(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            exception.Data["upgrader.mustUpgradeManually"] = true;
        }

        /// <summary>
        /// Recurses into InnerException until an exception carries the marker or the chain ends. A
        /// null exception yields false.
        /// </summary>
        public static bool IsMessageBoxPossible(Exception exception)
        {
            return exception != null
                   && (ConvertHelper.ToBoolean(exception.Data["messageBox.possible"])
                       || IsMessageBoxPossible(exception.InnerException));
        }

        public static bool MustUpgradeManually(Exception exception)
        {
            return exception != null
                   && (ConvertHelper.ToBoolean(exception.Data["upgrader.mustUpgradeManually"])
                       || MustUpgradeManually(exception.InnerException));
        }

        public static void ExtractMessageBoxInfos(Exception exception, out MessageBoxIcon icon, out MessageBoxButtons buttons, out string message, out bool forceMainForm)
        {
            if (IsMessageBoxPossible(exception))
            {
                var ex = exception;
                // Stops at the outermost marked exception, so the icon, buttons and message come
                // from it rather than from the exception passed in.
                while (ex != null && !ConvertHelper.ToBoolean(ex.Data["messageBox.possible"]))
                {
                    ex = ex.InnerException;
                }
                if (object.ReferenceEquals(ex, null))
                {
                    icon = default(MessageBoxIcon);
                    buttons = default(MessageBoxButtons);
                    message = string.Empty;
                    forceMainForm = false;
                    return;
                }

                var iconData = ex.Data["messageBox.icon"] == null ? null : ex.Data["messageBox.icon"].ToString();
                var buttonData = ex.Data["messageBox.buttons"] == null ? null : ex.Data["messageBox.buttons"].ToString();
                var forceData = ex.Data["messageBox.forceMainForm"] == null ? null : ex.Data["messageBox.forceMainForm"].ToString();

                // The parse ignores case. If the stored text is null or not a valid name, TryParse
                // leaves the out value at its default.
                Enum.TryParse(iconData, true, out icon);
                Enum.TryParse(buttonData, true, out buttons);
                message = ex.Message;
                forceMainForm = ConvertHelper.ToBoolean(forceData);
            }
            else
            {
                // For a null or unmarked exception, every output gets a neutral default and the
                // message is empty.
                icon = default(MessageBoxIcon);
                buttons = default(MessageBoxButtons);
                message = string.Empty;
                forceMainForm = false;
            }
        }

        #endregion
    }
}
