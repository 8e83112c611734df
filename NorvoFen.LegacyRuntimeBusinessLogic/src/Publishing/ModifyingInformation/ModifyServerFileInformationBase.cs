/*
 * Base for a record of a change to make to a server file, stored as a string dictionary whose
 * "_Kind" entry holds Entry. The factory reads that entry to choose a subclass, and GetProcessor
 * returns the object that applies the change.
 */
using System;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.ModifyingProcessor;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.ModifyingInformation
{
    public abstract class ModifyServerFileInformationBase
    {
        protected string Entry { get; private set; }
        public PublishFileOperationJobInfo PublishJobInfo { get; private set; }

        protected ModifyServerFileInformationBase(string entry, PublishFileOperationJobInfo publishJobInfo)
        {
            Entry = entry;
            PublishJobInfo = publishJobInfo;
        }

        public virtual void ReadFromPersistance(StringStringDictionary persistance)
        {
            // A null or empty dictionary throws. A missing "_Kind" key is not checked here, so
            // that case is left to the dictionary's indexer.
            if (persistance == null || persistance.Count <= 0)
            {
                throw new ArgumentNullException();
            }
            Entry = persistance["_Kind"];
        }

        public virtual void WriteToPersistance(StringStringDictionary persistance)
        {
            persistance["_Kind"] = Entry;
        }

        internal abstract ServerFileModifyProcessorBase GetProcessor();
    }
}
