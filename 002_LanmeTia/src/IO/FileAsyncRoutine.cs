/*
 * Routines that fill Result synchronously in their constructors: a file's byte length, or the file
 * paths in one directory.
 */
using System.IO;
using System.Collections.Generic;

namespace LanmeTia.IO
{
    public class GetSizeRoutine:BaseAsyncRoutine<ulong>
    {
        public GetSizeRoutine(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            // Length is never negative, so the cast keeps its value.
            Result = (ulong)fileInfo.Length;
        }
    }

    public class GetFilesRoutine:BaseAsyncRoutine<IEnumerable<string>>
    {
        public GetFilesRoutine(string path)
        {
            Result = System.IO.Directory.GetFiles(path);
        }
    }
}
