/*
 * Abstract base for one kind of server file change, stored in a string dictionary under the key
 * "_Kind". Subclasses add their own keys and supply the processor that applies the change.
 */
using System;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Publishing.ModifyingProcessor;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.ModifyingInformation;

/// <summary>
/// Base for server file modify informations: Removing URL rewrite entries, adding URL rewrite entries etc.
/// </summary>
public abstract class ModifyServerFileInformationBase
{
    protected ModifyServerFileInformationBase(string entry, PublishFileOperationJobInfo publishJobInfo)
    {
        Entry = entry;
        PublishJobInfo = publishJobInfo;
    }

    string Entry { get; set; }

    public PublishFileOperationJobInfo PublishJobInfo { get; }

    internal abstract ServerFileModifyProcessorBase GetProcessor();

    /// <summary>
    /// Throws ArgumentNullException for a null or empty dictionary; overrides call this first and
    /// then read their own keys.
    /// </summary>
    public virtual void ReadFromPersistance(StringStringDictionary persistance)
    {
        if (persistance == null || persistance.Count is 0)
        {
            throw new ArgumentNullException();
        }

        Entry = persistance["_Kind"];
    }

    protected virtual void WriteToPersistance(StringStringDictionary persistance)
    {
        persistance["_Kind"] = Entry;
    }
}
