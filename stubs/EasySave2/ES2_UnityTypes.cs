// Easy Save 2 replacement (stand-in): the built-in handlers of the Unity types; only Texture2D, which the game saves, writes and reads its fields.
using UnityEngine;

public sealed class ES2_Vector2 : ES2Type
{
    public ES2_Vector2() : base(typeof(Vector2)) { key = 16; }
    /// <summary>
    /// Writes and reads nothing, whereas Easy Save 2 stores the value's data. For this handler and
    /// every other empty one below, a save keeps no data. On load, ES2Reader casts the null to T,
    /// which throws NullReferenceException for value types such as this one.
    /// </summary>
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

public sealed class ES2_Vector3 : ES2Type
{
    public ES2_Vector3() : base(typeof(Vector3)) { key = 17; }
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

public sealed class ES2_Vector4 : ES2Type
{
    public ES2_Vector4() : base(typeof(Vector4)) { key = 18; }
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

public sealed class ES2_Quaternion : ES2Type
{
    public ES2_Quaternion() : base(typeof(Quaternion)) { key = 19; }
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

public sealed class ES2_Color : ES2Type
{
    public ES2_Color() : base(typeof(Color)) { key = 20; }
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

public sealed class ES2_Color32 : ES2Type
{
    public ES2_Color32() : base(typeof(Color32)) { key = 21; }
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

public sealed class ES2_Rect : ES2Type
{
    public ES2_Rect() : base(typeof(Rect)) { key = 22; }
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

public sealed class ES2_Bounds : ES2Type
{
    public ES2_Bounds() : base(typeof(Bounds)) { key = 23; }
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

public sealed class ES2_Matrix4x4 : ES2Type
{
    public ES2_Matrix4x4() : base(typeof(Matrix4x4)) { key = 24; }
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

/// <summary>The size, then the image as PNG.</summary>
public sealed class ES2_Texture2D : ES2Type
{
    public ES2_Texture2D() : base(typeof(Texture2D)) { key = 25; }

    public override void Write(object data, ES2Writer writer)
    {
        var texture = (Texture2D)data;
        writer.Write(texture.width);
        writer.Write(texture.height);
        writer.Write(texture.EncodeToPNG());
    }

    public override object Read(ES2Reader reader)
    {
        var texture = new Texture2D(reader.Read<int>(), reader.Read<int>());
        texture.LoadImage(reader.Read<byte[]>());
        return texture;
    }
}

public sealed class ES2_Material : ES2Type
{
    public ES2_Material() : base(typeof(Material)) { key = 26; }
    /// <summary>
    /// A non-null Material still gets ES2Writer's presence flag. ES2Reader then reads that flag and
    /// takes this handler's null, so a load returns null without throwing. The same holds for each
    /// reference-type handler below.
    /// </summary>
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

public sealed class ES2_Transform : ES2Type
{
    public ES2_Transform() : base(typeof(Transform)) { key = 27; }
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

public sealed class ES2_Mesh : ES2Type
{
    public ES2_Mesh() : base(typeof(Mesh)) { key = 28; }
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

public sealed class ES2_BoneWeight : ES2Type
{
    public ES2_BoneWeight() : base(typeof(BoneWeight)) { key = 29; }
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

public sealed class ES2_BoxCollider : ES2Type
{
    public ES2_BoxCollider() : base(typeof(BoxCollider)) { key = 30; }
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

public sealed class ES2_CapsuleCollider : ES2Type
{
    public ES2_CapsuleCollider() : base(typeof(CapsuleCollider)) { key = 32; }
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

public sealed class ES2_SphereCollider : ES2Type
{
    public ES2_SphereCollider() : base(typeof(SphereCollider)) { key = 33; }
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

public sealed class ES2_MeshCollider : ES2Type
{
    public ES2_MeshCollider() : base(typeof(MeshCollider)) { key = 34; }
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}

public sealed class ES2_SkinnedMeshRenderer : ES2Type
{
    public ES2_SkinnedMeshRenderer() : base(typeof(SkinnedMeshRenderer)) { key = 35; }
    public override void Write(object data, ES2Writer writer) { }
    public override object Read(ES2Reader reader) { return null; }
}
