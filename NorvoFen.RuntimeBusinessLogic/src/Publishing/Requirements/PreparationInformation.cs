/*
 * Holds two optional image byte arrays, one for a small error image and one for a small OK image.
 * It has no logic.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;

public sealed class PreparationInformation
{
    public byte[]? SmallErrorImage
    {
        get;
        set;
    }

    public byte[]? SmallOkImage
    {
        get;
        set;
    }
}
