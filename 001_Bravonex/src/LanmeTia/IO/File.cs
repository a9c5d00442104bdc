/*
 * Thin static wrappers that pass file and directory checks, deletes, byte reads and writes, and
 * directory creation to System.IO with the same arguments, so exceptions and behavior are those of
 * the framework calls.
 */
namespace LanmeTia.IO
{
    public static class File
    {
        public static bool Exists(string path)
        {
            return System.IO.File.Exists(path);
        }
        public static void Delete(string path) 
        {
            System.IO.File.Delete(path);
        }
        public static byte[] ReadAllBytes(string path)
        {
            return System.IO.File.ReadAllBytes(path);
        }
        public static void WriteAllBytes(string path, byte[] bytes)
        {
            System.IO.File.WriteAllBytes(path, bytes);
        }
    }

    public static class Directory
    {
        public static bool Exists(string path)
        {
            return System.IO.Directory.Exists(path);
        }
        public static void Delete(string path)
        {
            // The delete is not recursive, so a directory that still holds files or subdirectories
            // makes the call throw.
            System.IO.Directory.Delete(path);
        }
        public static void CreateDirectory(string path)
        {
            System.IO.Directory.CreateDirectory(path);
        }
    }
}
