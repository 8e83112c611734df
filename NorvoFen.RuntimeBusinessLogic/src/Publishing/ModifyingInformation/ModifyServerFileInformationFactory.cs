/*
 * Rebuilds a server file modify information from its stored dictionary, choosing the subclass by
 * the "_Kind" value.
 */
using System;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.ModifyingInformation;

/// <summary>
/// Server file modify information constructing.
/// </summary>
static class ModifyServerFileInformationFactory
{
    public const string EntryKey = "_Kind";

    /// <summary>
    /// The checks run in this order: null or empty dictionary, missing "_Kind", null job. After
    /// that only the "UrlRewriteConfiguration" kind is known, and any other value throws
    /// ArgumentOutOfRangeException through the local function.
    /// </summary>
    public static ModifyServerFileInformationBase Construct(StringStringDictionary persistance, PublishFileOperationJobInfo publishJobInfo)
    {
        static void throwException()
        {
            throw new ArgumentOutOfRangeException();
        }

        if (persistance is null || persistance.Count is 0)
        {
            throw new ArgumentNullException(nameof(persistance));
        }

        if (!persistance.ContainsKey(EntryKey))
        {
            throw new ArgumentOutOfRangeException(nameof(persistance));
        }

        if (publishJobInfo is null)
        {
            throw new ArgumentNullException(nameof(publishJobInfo));
        }

        if (persistance[EntryKey] == ModifyServerFileInformationUrlRewriteConfiguration.KeyName)
        {
            // The new object reads its own fields from the same dictionary before it is returned.
            var urlRewriteConfiguration = new ModifyServerFileInformationUrlRewriteConfiguration(publishJobInfo);
            urlRewriteConfiguration.ReadFromPersistance(persistance);
            return urlRewriteConfiguration;
        }

        throwException();
        // Not reached, because throwException always throws.
        return null; // Just for the compiler
    }
}
