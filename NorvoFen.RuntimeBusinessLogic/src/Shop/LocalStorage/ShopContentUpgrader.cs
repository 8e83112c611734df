/*
 * Applies versioned text rewrites to columns of the shop's SQLite database, driven by a JSON file
 * in the Converter subfolder of the shop folder. CheckUpgrade reads that file and compares each
 * entry's version with the one stored in the InternalSettings table. For each newer entry it runs
 * the entry's targets: each target reads one column, passes every non-blank value through the
 * named substring or regex replacements, and writes changed values back. The stored version
 * advances after each entry, so a later call skips entries already applied.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using ZetaShortPaths;
using Array=System.Array;
using MoreLinq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Text;

namespace NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;

internal sealed class ShopContentUpgrader
{
    private SQLiteConnectionWrapper _db;
    private DirectoryInfo _shopBaseFolderPath;

    public ShopContentUpgrader(SQLiteConnectionWrapper db, DirectoryInfo shopBaseFolderPath)
    {
        _db = db;
        _shopBaseFolderPath = shopBaseFolderPath;
    }

    /// <summary>
    /// Conversions of the sqlite database made
    /// by upgrading the producer.
    /// </summary>
    public bool CheckUpgrade()
    {
        // Returns false without touching the database when the converter file is absent.
        var file = _shopBaseFolderPath.CombineFile("Converter", "db-converter.json");
        if (file == null || !file.Exists)
            return false;
            
        bool didSomething = false;
            
        var json = file.ReadAllText();
            
        // A JSON null or an object without Infos leaves nothing to do, so the method returns
        // false.
        var data = JsonConvert.DeserializeObject<ConverterContainerInformation>(json);
        if (data != null && data.Infos != null)
        {
            // Entries run in file order and the stored version is re-read on each pass. With
            // versions 3, 5, 4 in the file and 2 stored, entries 3 and 5 run, and 4 is skipped
            // because 5 is already stored.
            foreach (var info in data.Infos)
            {
                if (currentConverterVersion < info.Version)
                {
                    coreDoConvert(info);
                    // The version is stored right after its entry finishes, so if a later entry
                    // throws, the finished entries are not run again on the next call.
                    currentConverterVersion = info.Version;
                    didSomething = true;
                }
            }
        }
            
        return didSomething;
    }

    private void coreDoConvert(ConverterInformation information)
    {
        if (information.Targets == null)
            return;
            
        information.Targets.ForEach(target => { convertOneTarget(target, information); });
    }

    private void convertOneTarget(ConverterTarget target, ConverterInformation information)
    {
        if (target.Replacements != null)
        {
            foreach (var replacementRef in target.Replacements)
            {
                // Names are matched case-insensitively against this entry's own Replacements. An
                // unknown name returns from the whole target, so any names listed after it are not
                // applied.
                var replacement = information.Replacements?.FirstOrDefault(r => r.Name.EqualsNoCase(replacementRef));
                if (replacement == null)
                    return;
                    
                // The column is read again for each replacement, so a second replacement sees the
                // output of the first.
                var sql = $"SELECT [{target.Column}] FROM [{target.Table}]";
                    
                readStringList(sql).ForEach(input =>
                {
                    // Null values, from NULL cells or rows without columns, and blank values are
                    // left untouched.
                    if (String.IsNullOrWhiteSpace(input))
                        return;
                        
                    var output = doReplace(input, replacement);
                    if (output != input)
                    {
                        // The row is matched by its old value, so one statement rewrites every row
                        // holding that value. When the same value comes up again in the list, the
                        // update finds no rows left to change.
                        var updateSql =
                            $@"UPDATE [{target.Table}] SET [{target.Column}] = ?
                                WHERE [{target.Column}] = ?";
                        _db.Conn?.Execute(updateSql, output, input);
                    }
                });
            }
        }
    }

    private static string doReplace(string input, ConverterReplacement replacement)
    {
        // A type other than Substring or Regex throws, which ends CheckUpgrade before the current
        // entry's version is stored.
        string output = replacement.Type switch
        {
            ReplacementType.Substring => doReplaceSubstring(input, replacement),
            ReplacementType.Regex => doReplaceRegex(input, replacement),
            _ => throw new ArgumentOutOfRangeException()
        };
        return output;
    }

    private static string doReplaceRegex(string input, ConverterReplacement i)
    {
        // Example: SearchFor '^img/' with ReplaceWith 'media/' turns 'img/a.png' into
        // 'media/a.png'. A null pattern or replacement is treated as empty.
        var options = StringHelper.ConvertRXOptionsFromString(i.RegexFlags);
        var output = Regex.Replace(input ?? String.Empty, i.SearchFor ?? string.Empty, i.ReplaceWith ?? string.Empty,
            options);
        return output;
    }

    private static string doReplaceSubstring(string input, ConverterReplacement i)
    {
        // A flag string containing i selects case-insensitive replacement; otherwise the ordinal
        // String.Replace is used.
        var isCaseInsensitive = i.RegexFlags.ContainsNoCase("i");
        if (isCaseInsensitive)
            return input.ReplaceNoCase(i.SearchFor, i.ReplaceWith);
        else
            return input?.Replace(i.SearchFor ?? string.Empty, i.ReplaceWith);
    }    
        
    private int currentConverterVersion
    {
        get
        {
            var sql = @"SELECT [Value]
FROM [InternalSettings]
WHERE [Name]='LocalDatabaseDbConverterVersion'";
            // With no connection the version reads as 0, so every entry in the file counts as
            // newer.
            return _db.Conn?.ExecuteScalar<string>(sql).ToInt32() ?? 0;
        }
        set
        {
            // The version is written as a delete followed by an insert, leaving a single row that
            // holds it as text.
            var sql = @"DELETE
FROM [InternalSettings]
WHERE [Name]='LocalDatabaseDbConverterVersion'";
            _db.Conn?.Execute(sql);
            sql = @"INSERT
INTO [InternalSettings]
([Name], [Value])
VALUES
('LocalDatabaseDbConverterVersion', ?)";
            _db.Conn?.Execute(sql, value.ToString());
        }
    }
        
    /// <summary>
    /// Yields the first column of each row as a string, or null where a row has no columns or a NULL value.
    /// </summary>
    private string[] readStringList(string sql)
    {
        return _db.Conn.Query(sql)
            .Select(row => row.FirstOrDefault()?.Item3?.ToString()).ToArray();
    }

    private sealed class ConverterContainerInformation
    {
        public ConverterInformation[] Infos { get; set; }
    }
    private sealed class ConverterInformation
    {
        /// <summary>
        /// This is compared with the stored integer, and entries at or below it are skipped.
        /// </summary>
        public int Version { get; set; }
        public ConverterTarget[] Targets { get; set; }
        public ConverterReplacement[] Replacements { get; set; }
    }
    private sealed class ConverterTarget
    {
        public TargetType Type { get; set; }
        public string Table { get; set; }
        public string Column { get; set; }
        /// <summary>
        /// These are names looked up in the owning ConverterInformation's Replacements.
        /// </summary>
        public string[] Replacements { get; set; }
    }
    private sealed class ConverterReplacement
    {
        public string Name { get; set; }
        public ReplacementType Type { get; set; }
        public string RegexFlags { get; set; }
        public string SearchFor { get; set; }
        public string ReplaceWith { get; set; }
    }
    private enum ReplacementType
    {
        Substring,
        Regex
    }
    private enum TargetType
    {
        LocalDatabase
    }
}
