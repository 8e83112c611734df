/*
 * Reads and writes objects as UTF-8 JSON files with TypeNameHandling.Auto, so $type entries
 * written for values whose runtime type differs from the declared type let the reader rebuild
 * those types.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace NorvoFen.Upgrading.ClientLibrary.Helper
{
    public static class SerializationHelper
    {
        public static T DeserializeFromFile<T>(string filePath, Func<string, string> postProcess = null)
        {
            // A missing file gives default(T), such as null, and not an exception.
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return default;
            }

            var json = File.ReadAllText(filePath, Encoding.UTF8);
            if (postProcess != null)
            {
                // The hook sees the raw text before parsing and returns the text that is actually
                // parsed.
                json = postProcess(json);
            }

            T tmp;
            try
            {
                tmp = JsonConvert.DeserializeObject<T>(json,
                    new JsonSerializerSettings
                    {
                        TypeNameHandling = TypeNameHandling.Auto,
                    });
            }
            catch (Exception x)
            {
                // The new exception keeps the message and the original as InnerException, and adds
                // the file path and the full parsed JSON to Data for diagnosis.
                throw new Exception(x.Message, x)
                {
                    Data =
                    {
                        ["Loaded from file"] = filePath,
                        ["JSON"] = json,
                    }
                };
            }

            return tmp;
        }

        public static void SerializeToFile<T>(T input, string filePath)
        {
            var json = JsonConvert.SerializeObject(input, Formatting.Indented,
                new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto
                });

            // An existing file is overwritten. Encoding.UTF8 writes a byte order mark, which
            // ReadAllText in the reader handles.
            File.WriteAllText(filePath, json, Encoding.UTF8);
        }
    }
}
