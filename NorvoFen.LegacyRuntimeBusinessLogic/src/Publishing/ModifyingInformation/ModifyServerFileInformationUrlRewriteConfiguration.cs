/*
 * Modification record for a URL rewrite configuration file. It holds the text to merge and the
 * rewrite server type, persists both next to the kind key, and supplies the processor that merges
 * the text into the file already on the server. FillJob builds a record from a job and writes it
 * into the job's dynamic settings, where the factory can later read it back.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.ModifyingProcessor;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting;
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.ModifyingInformation
{
    internal sealed class ModifyServerFileInformationUrlRewriteConfiguration : ModifyServerFileInformationBase
    {
        internal const string KeyName = "UrlRewriteConfiguration";

        public ModifyServerFileInformationUrlRewriteConfiguration(PublishFileOperationJobInfo publishJobInfo)
            : base(KeyName, publishJobInfo)
        {
        }

        public string InMemoryFileContent { get; set; }

        public UrlRewritingServerType ServerType { get; set; }

        public override void ReadFromPersistance(StringStringDictionary persistance)
        {
            base.ReadFromPersistance(persistance);
            InMemoryFileContent = persistance["InMemoryFileContent"];

            {
                UrlRewritingServerType temp;
                // A null value, or text that names no enum member, falls back to Apache. Parsing
                // ignores case, so "microsoftiis" restores MicrosoftIis.
                ServerType = (Enum.TryParse<UrlRewritingServerType>(persistance["ServerType"] ?? string.Empty,
                                                                    true, out temp) ? temp : UrlRewritingServerType.Apache);
            }
        }

        public override void WriteToPersistance(StringStringDictionary persistance)
        {
            base.WriteToPersistance(persistance);
            persistance["_Kind"] = KeyName;
            persistance["InMemoryFileContent"] = InMemoryFileContent;
            // Written as the enum name so that the parse in ReadFromPersistance restores the same
            // value.
            persistance["ServerType"] = ServerType.ToString();
        }

        internal override ServerFileModifyProcessorBase GetProcessor()
        {
            return new ServerFileModifyProcessorUrlRewriteConfiguration();
        }

        public static void FillJob(PublishFileOperationJobInfo job, string inMemoryFileContent)
        {
            var urlRewriteConfigInfo = new ModifyServerFileInformationUrlRewriteConfiguration(job)
                                           {
                                               InMemoryFileContent = inMemoryFileContent,
                                               ServerType = new UrlRewritingSettings(job.WebProject).ServerType
                                           };
            urlRewriteConfigInfo.WriteToPersistance(job.DynamicSettings);
        }
    }
}
