/*
 * Rebuilds a server-file modification record from its persisted dictionary. It validates the
 * input, reads the "_Kind" value, creates the matching subclass and lets that subclass load its
 * own fields.
 */
using System;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.ModifyingInformation
{
    internal static class ModifyServerFileInformationFactory
    {
        public const string EntryKey = "_Kind";

        public static ModifyServerFileInformationBase Construct(StringStringDictionary persistance, PublishFileOperationJobInfo publishJobInfo)
        {
            // The checks run in order: a null or empty dictionary, then a missing kind key, then a
            // null job, each with its own exception, all before anything is constructed.
            if (persistance == null || persistance.Count <= 0)
            {
                throw new ArgumentNullException("persistance");
            }

            if (!persistance.ContainsKey(EntryKey))
            {
                throw new ArgumentOutOfRangeException("persistance");
            }

            if (publishJobInfo == null)
            {
                throw new ArgumentNullException("publishJobInfo");
            }

            var type = persistance[EntryKey];

            // Only "UrlRewriteConfiguration" is recognised, matched exactly including case. Any
            // other kind reaches the ArgumentOutOfRangeException at the end.
            switch (type)
            {
                case ModifyServerFileInformationUrlRewriteConfiguration.KeyName:
                    {
                        var result = new ModifyServerFileInformationUrlRewriteConfiguration(publishJobInfo);
                        result.ReadFromPersistance(persistance);
                        return result;
                    }
            }
            throw new ArgumentOutOfRangeException();
        }
    }
}
