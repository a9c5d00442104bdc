// Easy Save 2 replacement (stand-in): reads the tagged values of a file written by ES2Writer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Reads values by tag from one file, loaded whole on Create. Inside an ES2Type's Read, the
/// untagged Read&lt;T&gt;() reads the next part of the value being read.
/// </summary>
public class ES2Reader : IDisposable
{
    readonly string file;
    readonly Dictionary<string, byte[]> tags;
    BinaryReader current;

    ES2Reader(string file)
    {
        this.file = file;
        tags = ES2File.ReadTags(ES2File.FullPath(file));
    }

    /// <summary>Opens the file (relative to persistentDataPath; a "&amp;tag=" part is ignored). It must exist.</summary>
    public static ES2Reader Create(string path)
    {
        return new ES2Reader(new ES2Path(path).file);
    }

    /// <summary>The stream of the value being read; the built-in ES2Types read raw data from it.</summary>
    internal BinaryReader stream
    {
        get
        {
            if (current == null)
            {
                throw new InvalidOperationException("An untagged value can only be read inside a tagged Read.");
            }
            return current;
        }
    }

    /// <summary>Reads the value stored under the tag.</summary>
    public T Read<T>(string tag)
    {
        byte[] payload;
        if (!tags.TryGetValue(tag, out payload))
        {
            throw new KeyNotFoundException("Tag \"" + tag + "\" is not in " + file);
        }
        var outer = current;
        try
        {
            current = new BinaryReader(new MemoryStream(payload));
            return (T)ReadObject(typeof(T));
        }
        finally
        {
            current = outer;
        }
    }

    public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>(string tag)
    {
        return Read<Dictionary<TKey, TValue>>(tag);
    }

    /// <summary>Reads the next part of the value being read (used by ES2Types for their fields).</summary>
    public T Read<T>()
    {
        return (T)ReadObject(typeof(T));
    }

    public void Dispose()
    {
        current = null;
    }

    // The mirror of ES2Writer.WriteObject.
    internal object ReadObject(Type type)
    {
        if (!type.IsValueType && !stream.ReadBoolean())
        {
            return null;
        }
        if (type == typeof(byte[]))
        {
            return stream.ReadBytes(stream.ReadInt32());
        }
        if (type.IsArray)
        {
            var array = Array.CreateInstance(type.GetElementType(), stream.ReadInt32());
            for (int i = 0; i < array.Length; i++)
            {
                array.SetValue(ReadObject(type.GetElementType()), i);
            }
            return array;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
        {
            var args = type.GetGenericArguments();
            var dict = (IDictionary)Activator.CreateInstance(type);
            int count = stream.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var key = ReadObject(args[0]);
                dict[key] = ReadObject(args[1]);
            }
            return dict;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            var list = (IList)Activator.CreateInstance(type);
            int count = stream.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                list.Add(ReadObject(type.GetGenericArguments()[0]));
            }
            return list;
        }
        var value = ES2TypeManager.GetES2Type(type).Read(this);
        // ES2_Enum reads the underlying number; the enum type is known only here.
        return type.IsEnum ? Enum.ToObject(type, value) : value;
    }
}
