/*
 * Rewrites invalid stored values in a fixed list of decimal columns of the shop database and
 * returns how many cells changed. For each listed column that exists, one UPDATE finds values that
 * are not integer or real, or that lie beyond the range of decimal. It sets them to NULL in
 * nullable columns and to 0 otherwise, with every column repaired inside one transaction.
 */
using System;
using SQLite;

namespace NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;

internal static class ShopDecimalStorageRepair
{
    /// <summary>
    /// This is decimal.MaxValue as a double, about 7.9e28; its negation bounds the low end, so any
    /// number a decimal could not hold counts as invalid.
    /// </summary>
    private const double DecimalMaximumAsDouble = (double)decimal.MaxValue;

    internal static int Repair(SQLiteConnection connection)
    {
        ArgumentNullException.ThrowIfNull(connection);

        var repairedValueCount = 0;
        connection.RunInTransaction(() =>
        {
            foreach (var (tableName, columnName, isNullable) in Columns)
            {
                // Columns missing from the schema are skipped instead of failing the transaction.
                if (!connection.DoesColumnExist(tableName, columnName))
                    continue;

                var column = "[" + columnName + "]";
                // A value is invalid when its storage class is text, blob or null, when it
                // compares unequal to itself, or when it is out of range. For example, a Price
                // stored as the text '12,50' has typeof 'text' and is reset.
                var invalidInput = $"typeof({column}) NOT IN ('integer', 'real') OR " +
                                   $"{column} != {column} OR {column} > ? OR {column} < ?";
                // Nullable columns accept NULL and receive NULL as the replacement. Non-nullable
                // columns treat NULL as invalid and receive 0.
                var invalidPredicate = isNullable
                    ? $"{column} IS NOT NULL AND ({invalidInput})"
                    : $"{column} IS NULL OR {invalidInput}";
                var replacement = isNullable ? "NULL" : "0";

                // Execute returns the number of rows changed, so the total counts rewritten cells
                // across all columns.
                repairedValueCount += connection.Execute(
                    $"UPDATE [{tableName}] SET {column} = {replacement} WHERE {invalidPredicate}",
                    DecimalMaximumAsDouble,
                    -DecimalMaximumAsDouble);
            }
        });

        return repairedValueCount;
    }

    /// <summary>
    /// Each entry names a table, a column, and whether NULL is an accepted value there.
    /// </summary>
    private static readonly DecimalColumn[] Columns =
    [
        new("Articles", "Weight", false),
        new("Articles", "GrundpreisMasseinheitValue", true),
        new("Articles", "GrundpreisBasiseinheitValue", true),
        new("Articles", "LatestCalculationResultValue1", false),
        new("Articles", "LatestCalculationResultValue2", false),
        new("ArticleLanguages", "Price", false),
        new("ArticleLanguages", "NonReducedPrice", false),
        new("ArticleVariants", "Weight", false),
        new("ArticleVariants", "GrundpreisMasseinheitValue", true),
        new("ArticleVariants", "GrundpreisBasiseinheitValue", true),
        new("ArticleVariants", "LatestCalculationResultValue1", false),
        new("ArticleVariants", "LatestCalculationResultValue2", false),
        new("ArticleVariantLanguages", "Price", false),
        new("ArticleVariantLanguages", "NonReducedPrice", false),
        new("ArticleAttributes", "NumericMinValue", false),
        new("ArticleAttributes", "NumericMaxValue", false),
        new("DiscountLanguages", "Amount", false),
        new("PaymentMethods", "Amount", false),
        new("ShipmentCosts", "StartOrderPrice", false),
        new("ShipmentCosts", "EndOrderPrice", false),
        new("ShipmentCosts", "StartWeight", false),
        new("ShipmentCosts", "EndWeight", false),
        new("ShipmentCosts", "Amount", false)
    ];

    private sealed record DecimalColumn(string TableName, string ColumnName, bool IsNullable);
}
