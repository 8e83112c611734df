// ReSharper disable InconsistentNaming
namespace NorvoFen.RuntimeBase.Sys;

/// <summary>
/// this enum value is used in the <see cref="SafeXmlRead.String2"/>-function
/// </summary>
public enum XmlReadType
{
    /// <summary>
    /// The node value is meant when passing this value to the corresponding parameter
    /// </summary>
    NodeValue,

    /// <summary>
    /// <para>
    /// The name of the attribute is meant when passing this value to the corresponding
    /// parameter
    /// </para>
    /// </summary>
    AttribValue,

    /// <summary>
    /// <para>
    /// The name of the cdata-section
    /// is meant when passing this value to the corresponding parameter
    /// </para>
    /// </summary>
    Cdata
}
