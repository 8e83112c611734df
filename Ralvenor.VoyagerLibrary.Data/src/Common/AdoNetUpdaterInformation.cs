/*
 * Holds update settings, an ADO.NET ConflictOption and a continue-on-error flag, and lets callers
 * subscribe to three kinds of update errors. The settings are fixed by the constructors; the
 * parameterless one leaves ContinueUpdateOnError false and ConflictOption OverwriteChanges,
 * matching the DefaultValue attributes. Each Notify method raises its event only when a handler is
 * attached, and passes the sender and arguments through unchanged.
 */
namespace Ralvenor.VoyagerLibrary.Data.Common
{
    using System.ComponentModel;
    using System.Data;

    public class AdoNetUpdaterInformation
    {
        private readonly bool _continueUpdateOnError;
        /// <summary>
        /// The initializer gives OverwriteChanges to the two constructors that do not set a
        /// conflict option.
        /// </summary>
        private readonly ConflictOption _conflictOption = ConflictOption.OverwriteChanges;

        public AdoNetUpdaterInformation()
        {
        }

        public AdoNetUpdaterInformation(bool continueUpdateOnError)
        {
            _continueUpdateOnError = continueUpdateOnError;
        }

        public AdoNetUpdaterInformation(bool continueUpdateOnError, ConflictOption conflictOption)
        {
            _continueUpdateOnError = continueUpdateOnError;
            _conflictOption = conflictOption;
        }

        [DefaultValue(false)]
        public bool ContinueUpdateOnError
        {
            get { return _continueUpdateOnError; }
        }

        [DefaultValue(ConflictOption.OverwriteChanges)]
        public ConflictOption ConflictOption
        {
            get { return _conflictOption; }
        }

        public event UpdateErrorOccurredEvent UpdateErrorOccurred;

        public event RowUpdatedErrorOccurredEvent RowUpdatedErrorOccurred;

        public event RowUpdatingErrorOccursEvent RowUpdatingErrorOccurs;

        internal void NotifyErrorOccurred(object sender, UpdateErrorOccurredEventArgs args)
        {
            if (UpdateErrorOccurred != null)
                UpdateErrorOccurred(sender, args);
        }

        internal void NotifyRowUpdatedErrorOccurred(object sender, RowUpdatedErrorOccurredEventArgs args)
        {
            if (RowUpdatedErrorOccurred != null)
                RowUpdatedErrorOccurred(sender, args);
        }

        public void NotifyRowUpdatingErrorOccurs(object sender, RowUpdatingErrorOccursEventArgs args)
        {
            if (RowUpdatingErrorOccurs != null)
                RowUpdatingErrorOccurs(sender, args);
        }
    }
}
