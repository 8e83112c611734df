/*
 * Finds a LessException inside an exception chain and turns one into display text: one line per
 * error or warning, then the source file path.
 */
using System;
using System.Linq;
using System.Text;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing
{
    public static class LessErrorMessageInfoExtension
    {
        public static LessException GetLessException(this Exception x) => ExceptionHelper.GetInnermostExceptionOfType(x, typeof (LessException)) as LessException;

        public static string GetPrintableMessage(this LessException info)
        {
            LessException lessException = info.GetLessException();
            // With no LessException found or an empty entry list, the generic ExceptionHelper text
            // is returned instead.
            if (lessException == null || !lessException.ErrorsOrWarnings.Any())
                return ExceptionHelper.GetTextWithReplacedDataValues(info);
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var errorOrWarning in lessException.ErrorsOrWarnings)
            {
                // Entries are separated by a blank line: error "A" then warning "B" yields "A", an
                // empty line, "[Warnung] B", and the final Trim drops the last newline.
                if (stringBuilder.Length > 0)
                    stringBuilder.AppendLine();
                stringBuilder.AppendLine(errorOrWarning.IsError ? errorOrWarning.Message : "[Warnung] " + errorOrWarning.Message);
            }

            if (!string.IsNullOrEmpty(lessException.SourceFilePath))
            {
                stringBuilder.AppendLine();
                stringBuilder.AppendLine(ProducerStringHelper.GetShortenedPath(lessException.SourceFilePath, 80, false));
            }

            return stringBuilder.ToString().Trim();
        }
    }
}
