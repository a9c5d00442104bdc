// Easy Save 2 replacement (stand-in): the static entry points and the "file&tag=name" path syntax.
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Saves and loads single tagged values. A path is a file name relative to
/// Application.persistentDataPath, optionally followed by "&amp;tag=name"; one file holds many tags.
/// </summary>
public static class ES2
{
    /// <summary>True when the file exists and, if the path names a tag, the file holds that tag.</summary>
    public static bool Exists(string path)
    {
        var p = new ES2Path(path);
        if (!File.Exists(p.FullPath))
        {
            return false;
        }
        return p.tag == null || ES2File.ReadTags(p.FullPath).ContainsKey(p.tag);
    }

    /// <summary>Stores the value under the path's tag, keeping the file's other tags.</summary>
    public static void Save<T>(T value, string path)
    {
        var p = new ES2Path(path);
        using (var writer = ES2Writer.Create(p.file))
        {
            writer.Write(value, p.tag);
            writer.Save(true);
        }
    }

    /// <summary>Reads the value stored under the path's tag.</summary>
    public static T Load<T>(string path)
    {
        var p = new ES2Path(path);
        using (var reader = ES2Reader.Create(p.file))
        {
            return reader.Read<T>(p.tag);
        }
    }
}

/// <summary>A parsed "file&amp;tag=name" path.</summary>
internal sealed class ES2Path
{
    public readonly string file;
    public readonly string tag;

    public ES2Path(string path)
    {
        var parts = path.Split('&');
        file = parts[0];
        for (int i = 1; i < parts.Length; i++)
        {
            var eq = parts[i].IndexOf('=');
            if (eq > 0 && parts[i].Substring(0, eq) == "tag")
            {
                tag = parts[i].Substring(eq + 1);
            }
        }
    }

    public string FullPath { get { return ES2File.FullPath(file); } }
}

/// <summary>
/// The file format: the string "ES2S", an int format version, an int tag count, then per tag its
/// name (string), the length of its payload (int) and the payload bytes written by the ES2Types.
/// </summary>
internal static class ES2File
{
    const string Magic = "ES2S";
    const int Version = 1;

    public static string FullPath(string file)
    {
        return Path.Combine(UnityEngine.Application.persistentDataPath, file);
    }

    public static Dictionary<string, byte[]> ReadTags(string fullPath)
    {
        var tags = new Dictionary<string, byte[]>();
        using (var reader = new BinaryReader(File.OpenRead(fullPath)))
        {
            if (reader.ReadString() != Magic || reader.ReadInt32() != Version)
            {
                throw new IOException("Not an Easy Save file: " + fullPath);
            }
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var tag = reader.ReadString();
                tags[tag] = reader.ReadBytes(reader.ReadInt32());
            }
        }
        return tags;
    }

    public static void WriteTags(string fullPath, Dictionary<string, byte[]> tags)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
        using (var writer = new BinaryWriter(File.Create(fullPath)))
        {
            writer.Write(Magic);
            writer.Write(Version);
            writer.Write(tags.Count);
            foreach (var kv in tags)
            {
                writer.Write(kv.Key);
                writer.Write(kv.Value.Length);
                writer.Write(kv.Value);
            }
        }
    }
}
