// Stand-in for the maker's ZetaShortPaths library (file access on System.IO types): replaces its ZspFileDateInfos, the dates of a file that GetDateInfos reads and SetDateInfos restores.
using System;

namespace ZetaShortPaths
{
    public class ZspFileDateInfos
    {
        public ZspFileDateInfos(DateTime creationTime, DateTime lastWriteTime, DateTime lastAccessTime)
        {
            CreationTime = creationTime;
            LastWriteTime = lastWriteTime;
            LastAccessTime = lastAccessTime;
        }

        public DateTime CreationTime { get; }
        public DateTime LastWriteTime { get; }
        public DateTime LastAccessTime { get; }
    }
}
