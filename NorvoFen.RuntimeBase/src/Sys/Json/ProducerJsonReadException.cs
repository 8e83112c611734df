/*
 * An exception for failed JSON reads that keeps the JSON text and the source file path in its Data
 * dictionary. Its message is built on each read from a fixed heading, the innermost exception's
 * message, the path and the first ten lines of JSON.
 */
using System;
using System.Text;

namespace NorvoFen.RuntimeBase.Sys.Json
{
    [Serializable()]
    public class ProducerJsonReadException : Exception
    {
        /// <summary>
        /// With a null message, base.Message falls back to the default exception text, which is
        /// used only when no inner exception differs from this one.
        /// </summary>
        public ProducerJsonReadException(
            string json,
            string jsonFilePath,
            Exception innerException)
                : base(null, innerException)
        {
            Json = json;

            JsonFilePath = jsonFilePath;
        }

        /// <summary>
        /// Blocks are separated by blank lines, a blank path or empty JSON is left out, and the
        /// final Trim drops the trailing line breaks.
        /// </summary>
        public override string Message
        {
            get
            {
                var sb = new StringBuilder();

                sb.AppendLine("Fehler beim Lesen von JSON-Daten.");
                sb.AppendLine();

                sb.AppendLine(getCoreMessage());
                sb.AppendLine();

                if (!string.IsNullOrWhiteSpace(JsonFilePath))
                {
                    sb.AppendLine(JsonFilePath);
                    sb.AppendLine();
                }

                if (!string.IsNullOrEmpty(Json))
                {
                    sb.AppendLine(Json.GetFirstLines(10));
                    sb.AppendLine();
                }

                return sb.ToString().Trim();
            }
        }

        /// <summary>
        /// Kept in Data under a fixed key; the getter yields null if the entry is missing or is not
        /// a string.
        /// </summary>
        public string? JsonFilePath
        {
            get => Data["_jsonFilePath"] as string;
            private set => Data["_jsonFilePath"] = value;
        }

        public string? Json
        {
            get => Data["_json"] as string;
            private set => Data["_json"] = value;
        }

        /// <summary>
        /// Uses base.Message only when GetInnermostException returns this exception itself.
        /// </summary>
        private string getCoreMessage()
        {
            var e1 = this.GetInnermostException();
            if (e1 != this)
            {
                return e1.Message;
            }
            else
            {
                return base.Message;
            }
        }
    }
}
