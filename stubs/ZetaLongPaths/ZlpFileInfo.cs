// Stand-in for the maker's ZetaLongPaths library (long-path file access): replaces its ZlpFileInfo, a file path with its file operations on System.IO.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZetaLongPaths
{
    public class ZlpFileInfo
    {
        public ZlpFileInfo(string path)
        {
            FullName = ZlpPathHelper.GetFullPath(path);
        }

        public string FullName { get; }
        // The stand-in's file and folder types and those of System.IO stand for the same path.
        public static implicit operator FileInfo(ZlpFileInfo file) => file == null ? null : new FileInfo(file.FullName);
        public static implicit operator ZlpFileInfo(FileInfo file) => file == null ? null : new ZlpFileInfo(file.FullName);

        public string Name => Path.GetFileName(FullName);
        public string NameWithoutExtension => Path.GetFileNameWithoutExtension(FullName);
        public string Extension => Path.GetExtension(FullName);
        public string DirectoryName => Path.GetDirectoryName(FullName);
        public ZlpDirectoryInfo Directory => new ZlpDirectoryInfo(DirectoryName);
        public bool Exists => File.Exists(FullName);
        public long Length => new FileInfo(FullName).Length;

        public DateTime LastWriteTime
        {
            get => File.GetLastWriteTime(FullName);
            set => File.SetLastWriteTime(FullName, value);
        }

        public Native.FileAttributes Attributes
        {
            get => (Native.FileAttributes)File.GetAttributes(FullName);
            set => File.SetAttributes(FullName, (FileAttributes)value);
        }

        public string MD5Hash
        {
            get
            {
                using (var md5 = MD5.Create())
                using (var stream = OpenRead())
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        public FileStream OpenRead()
        {
            return File.OpenRead(FullName);
        }

        public string ReadAllText()
        {
            return File.ReadAllText(FullName);
        }

        public string[] ReadAllLines(Encoding encoding = null)
        {
            return File.ReadAllLines(FullName, encoding ?? Encoding.UTF8);
        }

        public byte[] ReadAllBytes()
        {
            return File.ReadAllBytes(FullName);
        }

        public void WriteAllText(string text, Encoding encoding = null)
        {
            ZlpIOHelper.WriteAllText(FullName, text, encoding);
        }

        public void WriteAllBytes(byte[] bytes)
        {
            ZlpIOHelper.WriteAllBytes(FullName, bytes);
        }

        public ZlpFileInfo CheckExists()
        {
            if (!Exists) throw new FileNotFoundException("The file does not exist.", FullName);
            return this;
        }

        public void MoveTo(ZlpFileInfo destination)
        {
            File.Move(FullName, destination.FullName);
        }

        public void CopyTo(string destinationFilePath, bool overwriteExisting)
        {
            File.Copy(FullName, destinationFilePath, overwriteExisting);
        }

        public void Delete()
        {
            if (Exists) File.Delete(FullName);
        }

        // There is no recycle bin here: the file is deleted.
        public void MoveToRecycleBin()
        {
            Delete();
        }

        public ZlpFileInfo ChangeExtension(string extension)
        {
            return new ZlpFileInfo(Path.ChangeExtension(FullName, extension));
        }

        public bool EqualsNoCase(string path)
        {
            return ZlpExtensions.EqualsNoCase(FullName, ZlpPathHelper.GetFullPath(path));
        }

        public override string ToString()
        {
            return FullName;
        }
    }
}
