/*
 * Describes a change that merges URL rewrite entries into a server file. FillJob stores the
 * entries in a job's DynamicSettings, ReadFromPersistance restores them, and GetProcessor returns
 * the processor that applies them on the server.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Publishing.ModifyingProcessor;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.ModifyingInformation;

/// <summary>
/// Server file modify information: Add URL rewrite entries.
/// </summary>
sealed class ModifyServerFileInformationUrlRewriteConfiguration : ModifyServerFileInformationBase
{
    /// <summary>
    /// Key name for this operation type.
    /// </summary>
    internal const string KeyName = "UrlRewriteConfiguration";

    /// <summary>
    /// Constructor.
    /// </summary>
    public ModifyServerFileInformationUrlRewriteConfiguration(PublishFileOperationJobInfo publishJobInfo)
       : base(KeyName, publishJobInfo)
    {
        // Nothing here
    }

    /// <summary>
    /// The rewrite entries to merge, kept under the "InMemoryFileContent" key.
    /// </summary>
    public string InMemoryFileContent { get; private set; }

    public override void ReadFromPersistance(StringStringDictionary persistance)
    {
        base.ReadFromPersistance(persistance);
        InMemoryFileContent = persistance["InMemoryFileContent"];
    }

    protected override void WriteToPersistance(StringStringDictionary persistance)
    {
        base.WriteToPersistance(persistance);
        // Writes the same "_Kind" value the base stored from the constructor, so the factory picks
        // this type when reading back.
        persistance["_Kind"] = KeyName;
        persistance["InMemoryFileContent"] = InMemoryFileContent;
    }

    internal override ServerFileModifyProcessorBase GetProcessor() => new ServerFileModifyProcessorUrlRewriteConfiguration();

    /// <summary>
    /// Creates a temporary info only to write its keys into the job's DynamicSettings; the object
    /// itself is then discarded.
    /// </summary>
    public static void FillJob(PublishFileOperationJobInfo job, string inMemoryFileContent)
    {
        var ji = new ModifyServerFileInformationUrlRewriteConfiguration(job);
        ji.InMemoryFileContent = inMemoryFileContent;
        ji.WriteToPersistance(job.DynamicSettings);
    }
}
