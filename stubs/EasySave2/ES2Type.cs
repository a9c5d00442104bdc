// Easy Save 2 replacement (stand-in): the per-type handler base and the handler table.
using System;
using System.Collections.Generic;

/// <summary>Writes and reads the fields of one type.</summary>
public abstract class ES2Type
{
    /// <summary>A number identifying the handler.</summary>
    public int key;
    /// <summary>The type handled.</summary>
    public Type type;

    public ES2Type(Type type)
    {
        this.type = type;
    }

    public abstract void Write(object data, ES2Writer writer);

    public abstract object Read(ES2Reader reader);
}

/// <summary>
/// The handler for each type, as ES2Init fills it. If nothing has filled it when a value is first
/// written or read, ES2Init.Init (in the game's assembly) fills it then. Enums share the entry of
/// typeof(Enum).
/// </summary>
public static class ES2TypeManager
{
    public static Dictionary<Type, ES2Type> types;

    internal static ES2Type GetES2Type(Type type)
    {
        var lookup = type.IsEnum ? typeof(Enum) : type;
        if (types == null)
        {
            Type.GetType("ES2Init, Assembly-CSharp", true).GetMethod("Init").Invoke(null, null);
        }
        ES2Type handler;
        if (types.TryGetValue(lookup, out handler))
        {
            return handler;
        }
        throw new NotSupportedException("No ES2Type is registered for " + type.FullName);
    }
}
