/*
 * Pairs a foreign-key constraint name with the table name looked up for it.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Moving
{
    public class ForeignKeyInfos
    {
        public string TableName { get; set; }
        public string ConstraintName { get; set; }
    }
}
