/*
 * Lowest license a layout needs, 0 to 2, described as Home, Express and Business; Json.NET
 * serializes the member names such as "Level1".
 */
using System.ComponentModel;
using Newtonsoft.Json;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;

[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
public enum MinimumLayoutLicense
{
    [Description("Home")] Level0 = 0,

    [Description("Express")] Level1 = 1,

    [Description("Business")] Level2 = 2,
}
