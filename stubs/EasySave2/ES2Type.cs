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
/// The handler for each type. ES2Init replaces the table; if nothing has set it when a value is
/// first written or read, it is filled with the built-in handlers. Enums share the entry of
/// typeof(Enum). A type missing from a replaced table falls back to the built-in handler.
/// </summary>
public static class ES2TypeManager
{
    public static Dictionary<Type, ES2Type> types;

    static Dictionary<Type, ES2Type> builtIn;

    internal static ES2Type GetES2Type(Type type)
    {
        var lookup = type.IsEnum ? typeof(Enum) : type;
        if (types == null)
        {
            types = new Dictionary<Type, ES2Type>(BuiltIn());
        }
        ES2Type handler;
        if (types.TryGetValue(lookup, out handler) || BuiltIn().TryGetValue(lookup, out handler))
        {
            return handler;
        }
        throw new NotSupportedException("No ES2Type is registered for " + type.FullName);
    }

    static Dictionary<Type, ES2Type> BuiltIn()
    {
        if (builtIn == null)
        {
            builtIn = new Dictionary<Type, ES2Type>();
            ES2Type[] handlers = {
                new ES2_bool(), new ES2_byte(), new ES2_sbyte(), new ES2_char(), new ES2_short(), new ES2_ushort(),
                new ES2_int(), new ES2_uint(), new ES2_long(), new ES2_ulong(), new ES2_float(), new ES2_double(),
                new ES2_decimal(), new ES2_string(), new ES2_Enum(),
                new ES2_Vector2(), new ES2_Vector3(), new ES2_Vector4(), new ES2_Quaternion(), new ES2_Color(),
                new ES2_Color32(), new ES2_Rect(), new ES2_Bounds(), new ES2_Matrix4x4(), new ES2_Texture2D(),
                new ES2_Material(), new ES2_Transform(), new ES2_Mesh(), new ES2_BoneWeight(), new ES2_BoxCollider(),
                new ES2_CapsuleCollider(), new ES2_SphereCollider(), new ES2_MeshCollider(), new ES2_SkinnedMeshRenderer(),
            };
            foreach (var handler in handlers)
            {
                builtIn[handler.type] = handler;
            }
        }
        return builtIn;
    }
}
