// Easy Save 2 replacement (stand-in): collects tagged values and writes them to a file on Save.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Writes values under tags into one file. Nothing reaches the file until Save. Inside an
/// ES2Type's Write, the untagged Write&lt;T&gt;(value) appends to the value being written.
/// </summary>
public class ES2Writer : IDisposable
{
    readonly string file;
    readonly Dictionary<string, byte[]> written = new Dictionary<string, byte[]>();
    BinaryWriter current;

    ES2Writer(string file)
    {
        this.file = file;
    }

    /// <summary>Opens a writer for the file (relative to persistentDataPath; a "&amp;tag=" part is ignored).</summary>
    public static ES2Writer Create(string path)
    {
        return new ES2Writer(new ES2Path(path).file);
    }

    /// <summary>The stream of the value being written; the built-in ES2Types write raw data to it.</summary>
    internal BinaryWriter stream
    {
        get
        {
            if (current == null)
            {
                throw new InvalidOperationException("An untagged value can only be written inside a tagged Write.");
            }
            return current;
        }
    }

    /// <summary>Stores the value under the tag (replacing a value written before under it).</summary>
    public void Write<T>(T value, string tag)
    {
        var outer = current;
        using (var buffer = new MemoryStream())
        {
            current = new BinaryWriter(buffer);
            WriteObject(value, typeof(T));
            current.Flush();
            written[tag] = buffer.ToArray();
        }
        current = outer;
    }

    public void Write<TKey, TValue>(Dictionary<TKey, TValue> value, string tag)
    {
        Write<Dictionary<TKey, TValue>>(value, tag);
    }

    /// <summary>Appends a value to the one being written (used by ES2Types for their fields).</summary>
    public void Write<T>(T value)
    {
        WriteObject(value, typeof(T));
    }

    /// <summary>
    /// Writes the collected tags to the file. With keepOtherTags the file's other tags stay;
    /// without it the file holds exactly the tags written through this writer.
    /// </summary>
    public void Save(bool keepOtherTags)
    {
        var fullPath = ES2File.FullPath(file);
        var tags = keepOtherTags && File.Exists(fullPath) ? ES2File.ReadTags(fullPath) : new Dictionary<string, byte[]>();
        foreach (var kv in written)
        {
            tags[kv.Key] = kv.Value;
        }
        ES2File.WriteTags(fullPath, tags);
    }

    public void Dispose()
    {
        written.Clear();
        current = null;
    }

    // Reference types get a presence flag first; arrays, lists and dictionaries are a count and
    // their elements; everything else goes to the ES2Type registered for the type.
    internal void WriteObject(object value, Type type)
    {
        if (!type.IsValueType)
        {
            stream.Write(value != null);
            if (value == null)
            {
                return;
            }
        }
        if (type == typeof(byte[]))
        {
            var bytes = (byte[])value;
            stream.Write(bytes.Length);
            stream.Write(bytes);
        }
        else if (type.IsArray)
        {
            var array = (Array)value;
            stream.Write(array.Length);
            foreach (var item in array)
            {
                WriteObject(item, type.GetElementType());
            }
        }
        else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
        {
            var args = type.GetGenericArguments();
            var dict = (IDictionary)value;
            stream.Write(dict.Count);
            foreach (DictionaryEntry entry in dict)
            {
                WriteObject(entry.Key, args[0]);
                WriteObject(entry.Value, args[1]);
            }
        }
        else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            var list = (IList)value;
            stream.Write(list.Count);
            foreach (var item in list)
            {
                WriteObject(item, type.GetGenericArguments()[0]);
            }
        }
        else
        {
            ES2TypeManager.GetES2Type(type).Write(value, this);
        }
    }
}
