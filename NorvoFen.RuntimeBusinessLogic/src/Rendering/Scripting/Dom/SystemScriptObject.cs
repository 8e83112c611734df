/*
 * Exposes helper members to page and layout scripts during rendering: file reading and writing,
 * logging, Markdown, HTML and regex text helpers, license and preview state, per-page storage, and
 * rendering of partial templates. All state comes from the RenderingContext held by the base
 * class, reached through null-conditional chains, so a missing link usually turns a call into a
 * no-op or a null result. A partial call of any arity is padded with Missing.Value and sent to the
 * 13-argument partial. That overload loads the partial text through a shared per-render cache,
 * maps the arguments to positional values and runs any script code in a child context through
 * doDispatch. partialCacheable wraps that path with a memory cache keyed on the path and all
 * arguments. Files created through writeFile or appendFile are reported to the web project's
 * dependency manager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Html;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using Version = NorvoFen.LicensingV12.Version;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Partials;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.ErrorHandling;
using NorvoFen.RuntimeBusinessLogic.Rendering.Texturizing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.InlineEditing;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

/// <summary>
/// Each member is a lower-case script entry point; nothing here holds state of its own beyond the
/// RenderingContext passed to the base constructor.
/// </summary>
public class SystemScriptObject : BaseScriptObject
{
    internal SystemScriptObject(RenderingContext renderingContext)
        : base(renderingContext)
    {
    }

    /// <summary>
    /// Builds a new cache wrapper over the current RenderingContext on each read, so scripts share
    /// no wrapper instance between reads.
    /// </summary>
    public SystemCacheScriptObject cache => new(RenderingContext);

    public void warn(string? text)
    {
        // Does nothing when any link from the context to the GUI is null, so warnings from
        // headless renders are dropped silently.
        RenderingContext?.Shared?.RenderingCentral?.RenderEngineContext?.Gui?.LogWarning(text);
    }

    public void logError(string? text)
    {
        RenderingContext?.Shared?.RenderingCentral?.RenderEngineContext?.Gui?.LogError(text);
    }

    /// <summary>
    /// Null, empty or whitespace-only input returns an empty string without calling Markdig; any
    /// other text is converted to HTML by Markdig.
    /// </summary>
    public string markdown(string? md)
    {
        return string.IsNullOrWhiteSpace(md) ? string.Empty : Markdig.Markdown.ToHtml(md);
    }

    public string texturize(string? html, string? language)
    {
        // Whitespace-only input short-circuits to an empty string; otherwise the language is
        // passed through unchanged to the Texturizer.
        return string.IsNullOrWhiteSpace(html) ? string.Empty : Texturizer.Texturize(html, language)!;
    }

    public bool isFreeware
    {
        get
        {
            Version? version = LicenseManager.Instance.CurrentVersion;
            // With no current version (no license loaded) this reports false, not freeware.
            return version != null && version.VersionType == VersionTypes.Freeware;
        }
    }

    public void writeFile(string filePath, object? content)
    {
        // The directory part is derived from the given path; if it comes back null or empty the
        // write is refused before anything touches the disk.
        string? directoryPath = ZspPathHelper.GetDirectoryPathNameFromFilePath(filePath);
        if (string.IsNullOrEmpty(directoryPath))
        {
            throw new ZpRuntimeBusinessLogicException("Directory is empty.");
        }
        // Creates the full directory chain first, so writing into a new nested folder works in one
        // call.
        Directory.CreateDirectory(directoryPath);
        // A null content writes an empty file; any other object is written as its ToString() text,
        // replacing existing content.
        File.WriteAllText(filePath, (content ?? string.Empty).ToString());
        // Unlike appendFile, the dependency manager is notified on every write, whether or not the
        // file existed before.
        notifyFileCreated(filePath);
    }

    public string readFile(string filePath)
    {
        // Three separate checks give three distinct error messages: empty directory part, missing
        // directory, missing file; only when all pass is the file read whole.
        string? directoryPath = ZspPathHelper.GetDirectoryPathNameFromFilePath(filePath);
        if (string.IsNullOrEmpty(directoryPath))
        {
            throw new ZpRuntimeBusinessLogicException("Directory is empty.");
        }
        if (!directoryPath.SafeDirectoryExists())
        {
            throw new ZpRuntimeBusinessLogicException("Directory does not exist.");
        }
        if (!filePath.SafeFileExists())
        {
            throw new ZpRuntimeBusinessLogicException("File does not exist.");
        }
        return File.ReadAllText(filePath);
    }

    public bool fileExists(string filePath)
    {
        // Returns the result of SafeFileExists on the path as given.
        return filePath.SafeFileExists();
    }

    public bool directoryExists(string folderPath)
    {
        return folderPath.SafeDirectoryExists();
    }

    public void deleteFile(string filePath)
    {
        // Delegates to SafeDeleteFile on the path; the behaviour for a missing file is that of
        // that helper.
        filePath.SafeDeleteFile();
    }

    public void deleteDirectory(string folderPath)
    {
        folderPath.SafeDeleteDirectory();
    }

    public void appendFile(string filePath, object? content)
    {
        FileInfo file = new(filePath);
        // The existence check must come before the append, because the append creates the file and
        // would make every call look like an existing file.
        bool existedBefore = file.SafeExists();
        // Creates the parent directory when FileInfo resolves one; the write then goes to the
        // resolved full path.
        file.Directory?.Create();
        File.AppendAllText(file.FullName, (content ?? string.Empty).ToString());
        // Only the first append that creates the file notifies the dependency manager; later
        // appends to the same file do not.
        if (!existedBefore)
        {
            notifyFileCreated(filePath);
        }
    }

    private void notifyFileCreated(string filePath)
    {
        // Reports a new file to the web project's dependency manager together with the rendering
        // central's store information; nothing is reported when the context, project or any
        // earlier link is null.
        RenderingContext?.Shared?.RenderingCentral?.RenderEngineContext?.WebProject?.DependencyManager
            .NotifyFileCreated(new FileInfo(filePath),RenderingContext!.Shared!.RenderingCentral?.StoreInformation, null);
    }

    public void addFinishScript(string scriptText)
    {
        // The script is stored together with the file path of the template that added it; the
        // collection is held on the shared context, so all templates of the page add to the same
        // list.
        RenderingContext?.Shared?.ScriptsToRunOnFinishedPage.Add(scriptText,RenderingContext.FilePath);
    }

    public void addHtmlHeadElement(string content)
    {
        // Like addFinishScript, the head element is recorded with the current template's file path
        // in the shared collection for the finished page.
        RenderingContext?.Shared?.HeadElementsToAddToFinishedPage.Add(content, RenderingContext.FilePath);
    }

    public string encrypt(string? text)
    {
        // Null or empty text returns an empty string without calling the encryption helper.
        return string.IsNullOrEmpty(text) ? string.Empty : StringHelper.EncryptString(text);
    }

    public void error(string message)
    {
        // Hands the message to RenderScriptNotifyException.ThrowNew; script authors call this to
        // report an error from their own template code.
        RenderScriptNotifyException.ThrowNew(message);
    }

    public string less(string expression)
    {
        // Evaluates a single expression through the layout scripting controller, using the current
        // template's path; with no shared context the result is null despite the string return
        // type.
        return RenderingContext?.Shared?.GetLayoutScriptingController().EvaluateFormula(expression, RenderingContext.FilePath)!;
    }

    public string lessBlock(string expression)
    {
        // Transforms a whole block in memory for the output flavor currently being rendered,
        // falling back to OutputFlavor.None when there is no context.
        return LessInMemoryProcessor.Transform(expression, RenderingContext?.CurrentlyRenderedOutputFlavor ?? OutputFlavor.None,
            RenderingContext?.Shared?.RenderingCentral, null);
    }

    public string removeHtmlTags(string? text)
    {
        // A null result from StripHtmlTags becomes an empty string, so scripts never receive null.
        return text.StripHtmlTags() ?? string.Empty;
    }

    public string removeInlineEditing(string? text)
    {
        // Passes false as the first flag to the inline-editing placeholder remover; null results
        // are turned into empty strings.
        return PreviewManager.RemoveInlineEditingPlaceholders(text,false) ?? string.Empty;
    }

    public string removeLayoutEditing(string? text)
    {
        // The flag true is passed before the text here, the reverse order of removeInlineEditing;
        // null results become empty strings.
        return LayoutPreviewManager.RemoveLayoutEditingPlaceholders(true, text) ?? string.Empty;
    }

    public string htmlEncode(string? text, object? options = null)
    {
        // Any options value that ToBoolean turns into true selects the umlaut-aware encoder; null
        // or false options use the plain PathHelper encoder.
        if (options != null && options.ToBoolean())
        {
            return ProducerHtmlHelper.HtmlEncodeGermanUmlauts(text)!;
        }
        return PathHelper.HtmlEncode(text)!;
    }

    public string htmlDecode(string? text)
    {
        return PathHelper.HtmlDecode(text)!;
    }

    public void pump()
    {
        // Delegates to CheckAsyncStopProcessing on the current GUI services and does nothing when
        // no services are registered; log calls this after every message.
        GuiAbstractor.Current.Services?.CheckAsyncStopProcessing();
    }

    /// <summary>
    /// Null when the web project, its context or the preview server environment is absent.
    /// </summary>
    public string? previewBaseUrl => RenderingContext?.Shared?.RenderingCentral?.RenderEngineContext?.WebProject?.Context?.PreviewOutputWebServerEnvironment?.ExternalPreviewBaseFullAbsoluteUrl;

    public string? apachePreviewBaseUrl => RenderingContext?.Shared?.RenderingCentral?.RenderEngineContext?.WebProject?.Context?.PreviewOutputWebServerEnvironment?.ApacheExternalPreviewBaseFullAbsoluteUrl;

    /// <summary>
    /// True only when the preview visibility mode of the current web project is Wireframe.
    /// </summary>
    public bool showEmptyPreviewAreas 
        => new PreviewVisibilityHelper(RenderingContext?.Shared?.RenderingCentral?.RenderEngineContext?.WebProject).Mode == MainWindowInlineEditingMode.Wireframe;

    /// <summary>
    /// Maps InlineEditing to "edit" and Wireframe to "insert"; any other mode throws
    /// ArgumentOutOfRangeException, so scripts should read this only while one of those two modes
    /// is active.
    /// </summary>
    public string? previewMode
        => new PreviewVisibilityHelper(RenderingContext?.Shared?.RenderingCentral?.RenderEngineContext?.WebProject).Mode switch
        {
            MainWindowInlineEditingMode.InlineEditing => "edit",
            MainWindowInlineEditingMode.Wireframe => "insert",
            var mode => throw new ArgumentOutOfRangeException("mode", mode, null)
        };

    /// <summary>
    /// False when the rendering central is unreachable.
    /// </summary>
    public bool isLayoutEditor => RenderingContext?.Shared?.RenderingCentral?.IsLayoutEditor ?? false;

    /// <summary>
    /// A non-empty global attribute named alternative_page_generator overrides the text; a missing
    /// or empty attribute falls back to a string built from build version, license short name and
    /// build date.
    /// </summary>
    public string? generator
        => RenderingContext?.Shared?.RenderingCentral?.RenderEngineContext?.WebProject?.AttributeManager.GetGlobalAttribute("alternative_page_generator") is { Length: > 0} s
            ? s
            : $"NorvoFen {ProducerAssemblyInformation.ApplicationBuildVersion}, {LicenseManager.Instance.ApplicationLicenseShortName}, {ProducerAssemblyInformation.ApplicationBuildDate}";

    /// <summary>
    /// True only while the preview flavor is being rendered; false with no context.
    /// </summary>
    public bool preview => RenderingContext?.CurrentlyRenderedOutputFlavor == OutputFlavor.Preview;

    /// <summary>
    /// year, month and day each read DateTime.Now separately in local time, so a script reading all
    /// three across midnight can combine two dates.
    /// </summary>
    public int year => DateTime.Now.Year;

    public int month => DateTime.Now.Month;

    public int day => DateTime.Now.Day;

    public bool hasFeature(string feature)
    {
        // Only the exact name "onlineShopUnlimited" is known; any other name, including a
        // different casing, throws.
        return feature switch
        {
            "onlineShopUnlimited" => LicenseManager.Instance.HasFeature(FeatureTypes.OnlineShopUnlimited),
            _ => throw new ZpRuntimeBusinessLogicException("Unbekanntes Feature „" + feature + "“.")
        };
    }

    public bool rxIsMatch(string input, string pattern, string? flags = null)
    {
        // The flags string is turned into RegexOptions by ConvertRXOptionsFromString; the same
        // conversion is used by rxMatch and rxReplace.
        return Regex.IsMatch(input, pattern, Ralvenor.VoyagerLibrary.Tools.StringHelper.ConvertRXOptionsFromString(flags));
    }

    public RegexMatchScriptObject rxMatch(string input, string pattern, string? flags = null)
    {
        // The match is wrapped in a script object bound to the current context, so scripts can
        // read groups without touching System.Text.RegularExpressions types.
        return new RegexMatchScriptObject(RenderingContext,Regex.Match(input, pattern, Ralvenor.VoyagerLibrary.Tools.StringHelper.ConvertRXOptionsFromString(flags)));
    }

    public string rxReplace(string input, string pattern, string replacement, string? flags = null)
    {
        return Regex.Replace(input, pattern, replacement, Ralvenor.VoyagerLibrary.Tools.StringHelper.ConvertRXOptionsFromString(flags));
    }

    public void log(object? o,
        object? arguments00 = null,
        object? arguments01 = null,
        object? arguments02 = null,
        object? arguments03 = null,
        object? arguments04 = null,
        object? arguments05 = null,
        object? arguments06 = null,
        object? arguments07 = null,
        object? arguments08 = null,
        object? arguments09 = null,
        object? arguments10 = null,
        object? arguments11 = null,
        object? arguments12 = null)
    {
        // A null first argument logs the literal text "(null)".
        string format = o?.ToString() ?? "(null)";
        // Arguments are taken in order up to the first null or Missing.Value; for log("{0}/{1}",
        // 1, null, 3) only 1 is kept, and every later value is dropped.
        object?[] arguments = new[]
        {
            arguments00, arguments01, arguments02,
            arguments03, arguments04, arguments05, 
            arguments06, arguments07, arguments08,
            arguments09, arguments10, arguments11, 
            arguments12
        }.TakeWhile(p=>p != null && p!=Missing.Value).ToArray();
        // string.Format runs only when at least one argument was kept, so log("a {b}") prints its
        // braces as written instead of failing to parse them.
        string msg = arguments.Length > 0 ? string.Format(format, arguments) : format;
        // The same message goes to Trace, the application log and the GUI log, in that order.
        Trace.TraceInformation(msg);
        LogAndTraceHelper.LogInfo(msg);
        RenderingContext?.Shared?.RenderingCentral?.RenderEngineContext?.Gui?.Log(msg);
        // Each log line also gives long scripts a point at which the GUI services can check for a
        // stop request.
        pump();
    }

    /// <summary>
    /// A new wrapper is created on each read; storage and storageLong differ only in the lifetime
    /// type they wrap.
    /// </summary>
    public InMemoryStoragePageLifetimeScriptObject storage => new(RenderingContext);

    public InMemoryStorageRenderLifetimeScriptObject storageLong => new(RenderingContext);

    private string doDispatch(string textToProcess, string filePath, Dictionary<int,object?> values)
    {
        // Text without dispatchable code is returned as is, skipping the cost of building a child
        // context and dispatcher.
        if (!RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess, RenderingContext?.Shared))
        {
            return textToProcess;
        }
       
        // The child context carries the partial's own file path and its positional values, so code
        // inside the partial sees its arguments and location rather than the caller's.
        RenderingContext? childContext = RenderingContext?.CloneAsChild().SetFilePath(filePath).SetValues(values);
        RenderingDispatcher dispatcher = new RenderingDispatcher(childContext);
        return dispatcher.Process(textToProcess);
    }

    /// <summary>
    /// Each shorter overload pads the unused positions with Missing.Value and forwards to the
    /// 13-argument partial, which treats the first Missing.Value as the end of the argument list.
    /// </summary>
    public string? partial(string includeRelativeFilePath)
        => partial(includeRelativeFilePath, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value);

    public string? partial(string includeRelativeFilePath, object? arguments00)
        => partial(includeRelativeFilePath, arguments00, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value);

    public string? partial(string includeRelativeFilePath, object? arguments00, object? arguments01)
        => partial(includeRelativeFilePath, arguments00, arguments01, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value);

    public string? partial(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02)
        => partial(includeRelativeFilePath, arguments00, arguments01, arguments02, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value);

    public string? partial(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03)
        => partial(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03, Missing.Value,
            Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value);

    public string? partial(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03, object? arguments04)
        => partial(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03, arguments04,
            Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value);

    public string? partial(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03, object? arguments04, object? arguments05)
        => partial(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03, arguments04,
            arguments05, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value);

    public string? partial(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03, object? arguments04, object? arguments05, object? arguments06)
        => partial(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03, arguments04,
            arguments05, arguments06, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value);

    public string? partial(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03, object? arguments04, object? arguments05, object? arguments06,
        object? arguments07)
        => partial(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03, arguments04,
            arguments05, arguments06, arguments07, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value);

    public string? partial(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03, object? arguments04, object? arguments05, object? arguments06,
        object? arguments07, object? arguments08)
        => partial(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03, arguments04,
            arguments05, arguments06, arguments07, arguments08, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value);

    public string? partial(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03, object? arguments04, object? arguments05, object? arguments06,
        object? arguments07, object? arguments08, object? arguments09)
        => partial(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03, arguments04,
            arguments05, arguments06, arguments07, arguments08, arguments09, Missing.Value, Missing.Value,
            Missing.Value);

    public string? partial(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03, object? arguments04, object? arguments05, object? arguments06,
        object? arguments07, object? arguments08, object? arguments09, object? arguments10)
        => partial(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03, arguments04,
            arguments05, arguments06, arguments07, arguments08, arguments09, arguments10, Missing.Value,
            Missing.Value);

    /// <summary>
    /// Twelve arguments plus one Missing.Value; passing null at any position keeps it as a real
    /// argument value, unlike Missing.Value.
    /// </summary>
    public string? partial(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03, object? arguments04, object? arguments05, object? arguments06,
        object? arguments07, object? arguments08, object? arguments09, object? arguments10, object? arguments11)
        => partial(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03, arguments04,
            arguments05, arguments06, arguments07, arguments08, arguments09, arguments10, arguments11,
            Missing.Value);

    /// <summary>
    /// Partial von der Basis aus.
    /// </summary>
    public string? partialCacheable(string includeRelativeFilePath,
        object? arguments00,
        object? arguments01,
        object? arguments02,
        object? arguments03,
        object? arguments04,
        object? arguments05,
        object? arguments06,
        object? arguments07,
        object? arguments08,
        object? arguments09,
        object? arguments10,
        object? arguments11,
        object? arguments12)
    {
        // Timing covers both the cache lookup and, on a miss, the full render, and is recorded for
        // hits and misses alike.
        Stopwatch sw = new Stopwatch();
        sw.Start();

        // The key includes the method name, the path and all 13 argument slots including the
        // Missing.Value padding, so partialCacheable("p", 1) and partialCacheable("p", 1, 2) get
        // different entries.
        string? cacheKey = MemCacheHelper.MakeKey("partialCacheable", includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03, arguments04, arguments05, arguments06, arguments07, arguments08, arguments09, arguments10, arguments11, arguments12)!;
        string? cachedResult = RenderingContext?.Shared?.RenderingCentral?.FolderScopeSearchContext?.CachingEnvironment?.MemCacheManager?.GetData(cacheKey, null) as string;
        // Only a non-null string counts as a hit; a missing entry or a cached value of another
        // type falls through to a full render.
        if (cachedResult is not null)
        {
            sw.Stop();
            // The third flag marks a cacheable call and the fourth a cache hit; this path records
            // true, true.
            RenderingContext?.Shared?.Statistics.RecordPartialTiming(includeRelativeFilePath, sw.Elapsed,true, true);
            return cachedResult;
        }

        // A miss renders through the normal partial path and stores the result under the same key,
        // so the next call with equal arguments skips both file lookup and dispatch.
        string result = this.partial(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03, arguments04, arguments05, arguments06, arguments07, arguments08, arguments09, arguments10, arguments11, arguments12)!;
        RenderingContext?.Shared?.RenderingCentral?.FolderScopeSearchContext?.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, result);

        sw.Stop();
        // Recorded as a cacheable call without a hit; the plain partial path records false, false.
        RenderingContext?.Shared?.Statistics.RecordPartialTiming(includeRelativeFilePath, sw.Elapsed, true, false);

        // The timing log line is written only on a miss; cache hits are visible only through the
        // statistics.
        LogCentral.Current["Timing"].Info($"[{"system.partialCacheable"}]\t„{includeRelativeFilePath}“\t{sw.ElapsedMilliseconds}\tms");

        return result;
    }

    public string? partialCacheable(string includeRelativeFilePath)
        => partialCacheable(includeRelativeFilePath, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value);

    public string? partialCacheable(string includeRelativeFilePath, object? arguments00)
        => partialCacheable(includeRelativeFilePath, arguments00, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value);

    public string? partialCacheable(string includeRelativeFilePath, object? arguments00, object? arguments01)
        => partialCacheable(includeRelativeFilePath, arguments00, arguments01, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value);

    public string? partialCacheable(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02)
        => partialCacheable(includeRelativeFilePath, arguments00, arguments01, arguments02, Missing.Value,
            Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value);

    public string? partialCacheable(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03)
        => partialCacheable(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03,
            Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value);

    public string? partialCacheable(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03, object? arguments04)
        => partialCacheable(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03,
            arguments04, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value);

    public string? partialCacheable(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03, object? arguments04, object? arguments05)
        => partialCacheable(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03,
            arguments04, arguments05, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value);

    public string? partialCacheable(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03, object? arguments04, object? arguments05, object? arguments06)
        => partialCacheable(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03,
            arguments04, arguments05, arguments06, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value);

    public string? partialCacheable(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03, object? arguments04, object? arguments05, object? arguments06,
        object? arguments07)
        => partialCacheable(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03,
            arguments04, arguments05, arguments06, arguments07, Missing.Value, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value);

    public string? partialCacheable(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03, object? arguments04, object? arguments05, object? arguments06,
        object? arguments07, object? arguments08)
        => partialCacheable(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03,
            arguments04, arguments05, arguments06, arguments07, arguments08, Missing.Value, Missing.Value,
            Missing.Value, Missing.Value);

    public string? partialCacheable(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03, object? arguments04, object? arguments05, object? arguments06,
        object? arguments07, object? arguments08, object? arguments09)
        => partialCacheable(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03,
            arguments04, arguments05, arguments06, arguments07, arguments08, arguments09, Missing.Value,
            Missing.Value, Missing.Value);

    public string? partialCacheable(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03, object? arguments04, object? arguments05, object? arguments06,
        object? arguments07, object? arguments08, object? arguments09, object? arguments10)
        => partialCacheable(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03,
            arguments04, arguments05, arguments06, arguments07, arguments08, arguments09, arguments10,
            Missing.Value, Missing.Value);

    public string? partialCacheable(string includeRelativeFilePath, object? arguments00, object? arguments01,
        object? arguments02, object? arguments03, object? arguments04, object? arguments05, object? arguments06,
        object? arguments07, object? arguments08, object? arguments09, object? arguments10, object? arguments11)
        => partialCacheable(includeRelativeFilePath, arguments00, arguments01, arguments02, arguments03,
            arguments04, arguments05, arguments06, arguments07, arguments08, arguments09, arguments10, arguments11,
            Missing.Value);

    /// <summary>
    /// Every partial and partialCacheable overload ends here, with unused slots filled with
    /// Missing.Value.
    /// </summary>
    public string? partial(string includeRelativeFilePath,
        object? arguments00,
        object? arguments01,
        object? arguments02,
        object? arguments03,
        object? arguments04,
        object? arguments05,
        object? arguments06,
        object? arguments07,
        object? arguments08,
        object? arguments09,
        object? arguments10,
        object? arguments11,
        object? arguments12)
    {
        Stopwatch sw = new Stopwatch();
        sw.Start();

        // Works on a clone of the folder scope search context so the article set below belongs to
        // this call only; without a search context nothing can be resolved and the call returns
        // null after recording its timing.
        FolderScopeSearchContext? controller = RenderingContext?.Shared?.RenderingCentral?.FolderScopeSearchContext?.Clone();
        if (controller == null)
        {
            sw.Stop();
            RenderingContext?.Shared?.Statistics.RecordPartialTiming(includeRelativeFilePath, sw.Elapsed, false, false);
            return null;
        }
        // The current article is copied onto the clone before reading, so the scoped lookup
        // resolves the partial for this article.
        controller.Article = RenderingContext?.Article;
        Layout? layout = RenderingContext?.Shared?.RenderingCentral?.RenderEngineContext?.WebProject.GetLayout() ;
        // An article ID of 0 stands for "no article" in the partial cache key.
        int articleId = controller.Article?.ID ?? 0;
        
        string? text = null;
        Partial? partial = null;

        // The shared per-render cache is keyed by path, layout and article ID; a miss, a null
        // entry or a missing shared context leads to a read from disk through the scoped reader,
        // whose result is stored back for later calls.
        if (RenderingContext?.Shared?.TryGetPartial(includeRelativeFilePath,layout,articleId,true,out partial) != true || partial == null)
        {
            partial = new ScopedPartialsReadController(controller).ReadRelativeFilePath(includeRelativeFilePath, layout, true);
            RenderingContext?.Shared?.SetPartial(includeRelativeFilePath, layout, articleId, true, partial);
        }

        // The text comes from the cached or freshly read Partial, while dispatch below uses the
        // Partial's own resolved file path, not the relative include path.
        text = partial!.Text;

        var index = 0;
        // Values are numbered by position up to the first Missing.Value; nulls are kept, so
        // partial("p", "a", null) yields {0: "a", 1: null}, while log would stop at the null.
        Dictionary<int, object?> values = new []
            { arguments00, arguments01, arguments02, arguments03, arguments04, arguments05, arguments06, arguments07, arguments08, arguments09,arguments10, arguments11, arguments12 }
            .TakeWhile(o=>o!=Missing.Value).ToDictionary(_ => index++, t=>t);

        // The partial's script code runs with these positional values; the dispatched text is what
        // the caller receives.
        text = doDispatch(text!,partial.FilePath,values);
        sw.Stop();
        RenderingContext?.Shared?.Statistics.RecordPartialTiming(includeRelativeFilePath, sw.Elapsed,false, false);
        // The values are joined as dictionary entries, so two arguments "a" and "b" appear as [0,
        // a]','[1, b] in the timing log.
        LogCentral.Current["Timing"].Info($"[{"system.partial"}]\t„{includeRelativeFilePath}“\t{sw.ElapsedMilliseconds}\tms\t„{string.Join("','",values)}“");
        return text;
    }
}
