/*
 * Holds only the constant file name exeinfo.json, which dynamic module code refers to for
 * executable info.
 */
using ZetaShortPaths;
using Newtonsoft.Json;
using System.Security.Cryptography;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.DynamicModules;
public static class DynamicModuleExecutableInfoHelper
{
    public const string ExeInfoFileName = "exeinfo.json";
}
