// The upgrader's start (missing from the part): one conversion, as 010's CoreConverterProcessCommunication starts it
// (--input=<json> --output=<json> --skin=<name>), or on its own with -p.
using System;
using System.IO;
using System.Reflection;
using CommandLine;
using NorvoFen.Upgrading.ClientLibrary.Converter.Shared;
using NorvoFen.Upgrading.ClientLibrary.Helper;

namespace NorvoFen.Upgrading.MainConverter.App
{
  internal static class Program
  {
    [STAThread]
    private static int Main(string[] args)
    {
      var options = Parser.Default.ParseArguments<CommandLineOptions>(args).MapResult(o => o, _ => null);
      if (options == null)
      {
        return 1;
      }

      // Without --input the run takes its values from the command line (-p, -a, -n, -v) or a file dialog.
      var input = new CoreProcessPerformConvertInputParameter();
      IClientInternalCommunication controller = new MainController();
      try
      {
        if (!string.IsNullOrEmpty(options.InputFilePath))
        {
          input = SerializationHelper.DeserializeFromFile<CoreProcessPerformConvertInputParameter>(options.InputFilePath);
        }
        MainHost.Instance.CoreInitialize(false);
        var result = controller.Run(input, true);
        writeResult(options, result);
        return 0;
      }
      catch (Exception ex)
      {
        // 010 reads the error log, then the exception files beside this exe; it needs the result file too.
        var exeFilePath = Assembly.GetEntryAssembly().Location;
        if (!string.IsNullOrEmpty(input?.TempErrorLogFilePath))
        {
          File.AppendAllText(input.TempErrorLogFilePath, ex + Environment.NewLine);
        }
        Console.Error.WriteLine(ex);
        File.WriteAllText(Path.ChangeExtension(exeFilePath, ".exception.msgtxt"), ex.Message);
        writeResult(options, new CoreProcessPerformConvertResultParameter { OriginalSourceProjectBasePath = input?.WebProjectFileOrFolderPath });
        SerializationHelper.SerializeToFile(ex, Path.ChangeExtension(exeFilePath, ".exception.serialized"));
        return 1;
      }
      finally
      {
        MainHost.Instance.CoreShutDown();
      }
    }

    private static void writeResult(CommandLineOptions options, CoreProcessPerformConvertResultParameter result)
    {
      if (!string.IsNullOrEmpty(options.OutputFilePath))
      {
        SerializationHelper.SerializeToFile(result, options.OutputFilePath);
      }
    }
  }
}
