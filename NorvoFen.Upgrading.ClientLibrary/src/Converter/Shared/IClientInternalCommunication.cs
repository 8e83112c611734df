namespace NorvoFen.Upgrading.ClientLibrary.Converter.Shared;

/// <summary>
/// These methods are for internal through-routing only. The public methods are
/// the methods of <see cref="NorvoFen.Upgrading.ClientLibrary.Converter.Core.WebProjectUpgrader"/>.
/// </summary>
internal interface IClientInternalCommunication
{
    void InitializeFromClientLibrary();
    void ShutDownFromClientLibrary();

    /// <summary>
    /// With forwardExceptions false, converter errors are expected to be returned in the result
    /// instead of being thrown.
    /// </summary>
    CoreProcessPerformConvertResultParameter Run(
        CoreProcessPerformConvertInputParameter input,
        bool forwardExceptions);
}
