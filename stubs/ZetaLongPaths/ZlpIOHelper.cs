// Stand-in for the maker's ZetaLongPaths library (long-path file access): replaces its ZlpIOHelper, the file and folder operations on System.IO.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace ZetaLongPaths
{
    public static class ZlpIOHelper
    {
        public static bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public static bool DirectoryExists(string folderPath)
        {
            return Directory.Exists(folderPath);
        }

        public static void CreateDirectory(string folderPath)
        {
            Directory.CreateDirectory(folderPath);
        }

        public static void DeleteFile(string filePath)
        {
            if (File.Exists(filePath)) File.Delete(filePath);
        }

        public static void DeleteDirectory(string folderPath, bool recursive)
        {
            if (Directory.Exists(folderPath)) Directory.Delete(folderPath, recursive);
        }

        public static void CopyFile(string sourceFilePath, string destinationFilePath, bool overwriteExisting)
        {
            File.Copy(sourceFilePath, destinationFilePath, overwriteExisting);
        }

        public static void MoveFile(string sourceFilePath, string destinationFilePath)
        {
            File.Move(sourceFilePath, destinationFilePath);
        }

        public static void MoveDirectory(string sourceFolderPath, string destinationFolderPath)
        {
            Directory.Move(sourceFolderPath, destinationFolderPath);
        }

        public static DateTime GetFileLastWriteTime(string filePath)
        {
            return File.GetLastWriteTime(filePath);
        }

        public static long GetFileLength(string filePath)
        {
            return new FileInfo(filePath).Length;
        }

        public static byte[] ReadAllBytes(string filePath)
        {
            return File.ReadAllBytes(filePath);
        }

        public static void WriteAllBytes(string filePath, byte[] content)
        {
            File.WriteAllBytes(filePath, content);
        }

        public static string ReadAllText(string filePath)
        {
            return File.ReadAllText(filePath);
        }

        public static void WriteAllText(string filePath, string content, Encoding encoding = null)
        {
            if (encoding == null) File.WriteAllText(filePath, content);
            else File.WriteAllText(filePath, content, encoding);
        }

        public static ZlpFileInfo[] GetFiles(string folderPath, string pattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            if (!Directory.Exists(folderPath)) return new ZlpFileInfo[0];
            return Directory.GetFiles(folderPath, pattern, searchOption).Select(p => new ZlpFileInfo(p)).ToArray();
        }

        public static ZlpDirectoryInfo[] GetDirectories(string folderPath, string pattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            if (!Directory.Exists(folderPath)) return new ZlpDirectoryInfo[0];
            return Directory.GetDirectories(folderPath, pattern, searchOption).Select(p => new ZlpDirectoryInfo(p)).ToArray();
        }

        public static SafeFileHandle CreateFileHandle(string filePath, Native.CreationDisposition creationDisposition,
            Native.FileAccess fileAccess, Native.FileShare fileShare)
        {
            var mode = creationDisposition switch
            {
                Native.CreationDisposition.New => FileMode.CreateNew,
                Native.CreationDisposition.CreateAlways => FileMode.Create,
                Native.CreationDisposition.OpenExisting => FileMode.Open,
                Native.CreationDisposition.OpenAlways => FileMode.OpenOrCreate,
                _ => FileMode.Truncate
            };
            var access = (fileAccess.HasFlag(Native.FileAccess.GenericRead) ? FileAccess.Read : 0)
                         | (fileAccess.HasFlag(Native.FileAccess.GenericWrite) ? FileAccess.Write : 0);
            // Mono's FileStream does not close a handle it is given: the handle handed out closes with its
            // finalizer, and until then the file is shared, or the program's next write or delete of it fails.
            var stream = new FileStream(filePath, mode, access, (FileShare)fileShare | FileShare.ReadWrite | FileShare.Delete);
            GC.SuppressFinalize(stream);
            var handle = stream.SafeFileHandle.DangerousGetHandle();
            stream.SafeFileHandle.SetHandleAsInvalid();
            return new SafeFileHandle(handle, true);
        }
    }
}
