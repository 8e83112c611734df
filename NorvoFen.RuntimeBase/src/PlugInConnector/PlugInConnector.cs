// Part of NorvoFen.PlugInConnector, the product's missing add-in contract assembly, written here in 015 (see README):
// the contract between the program and its add-in libraries, as 006's PlugInManager loads and queries them: a library
// holds one IPlugInAssembly and its IPlugInModule classes; a module offers what it can do through the capability interfaces.
using System.Reflection;

namespace NorvoFen.PlugInConnector
{
    /// <summary>
    /// The program's side, handed to each plug-in assembly and module before it is initialized.
    /// </summary>
    public interface IPlugInHost
    {
    }

    public interface IPlugInAssembly
    {
        IPlugInHost Host { get; set; }
        string Name { get; }
        bool IsActive { get; }

        /// <summary>
        /// The library whose IPlugInModule classes belong to this plug-in.
        /// </summary>
        Assembly Assembly { get; }

        void Initialize();
    }

    public interface IPlugInModule
    {
        IPlugInHost Host { get; set; }
        string Name { get; }
        void Initialize();
    }

    public interface IPdfGenerator : IPlugInModule
    {
        /// <summary>
        /// Extensions like ".docx" or "html"; dots and case do not matter.
        /// </summary>
        string[] SupportedSourceFileExtensions { get; }
    }

    public interface IRenderingPipelineExtender : IPlugInModule
    {
    }

    public interface IScriptingFunctionExtender : IPlugInModule
    {
    }

    public interface IContextMenuExtender : IPlugInModule
    {
    }

    public interface IFormUIExtender : IPlugInModule
    {
    }

    public interface ICommandLineCommandHandler : IPlugInModule
    {
    }

    public interface IWebProjectExtender : IPlugInModule
    {
    }
}
