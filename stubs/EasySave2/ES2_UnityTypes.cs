// Easy Save 2 replacement (stand-in): the built-in handlers of the Unity types, each writing and reading its fields in one order.
using UnityEngine;

public sealed class ES2_Vector2 : ES2Type
{
    public ES2_Vector2() : base(typeof(Vector2)) { key = 16; }
    public override void Write(object data, ES2Writer writer) { var v = (Vector2)data; writer.Write(v.x); writer.Write(v.y); }
    public override object Read(ES2Reader reader) { return new Vector2(reader.Read<float>(), reader.Read<float>()); }
}

public sealed class ES2_Vector3 : ES2Type
{
    public ES2_Vector3() : base(typeof(Vector3)) { key = 17; }
    public override void Write(object data, ES2Writer writer) { var v = (Vector3)data; writer.Write(v.x); writer.Write(v.y); writer.Write(v.z); }
    public override object Read(ES2Reader reader) { return new Vector3(reader.Read<float>(), reader.Read<float>(), reader.Read<float>()); }
}

public sealed class ES2_Vector4 : ES2Type
{
    public ES2_Vector4() : base(typeof(Vector4)) { key = 18; }
    public override void Write(object data, ES2Writer writer) { var v = (Vector4)data; writer.Write(v.x); writer.Write(v.y); writer.Write(v.z); writer.Write(v.w); }
    public override object Read(ES2Reader reader) { return new Vector4(reader.Read<float>(), reader.Read<float>(), reader.Read<float>(), reader.Read<float>()); }
}

public sealed class ES2_Quaternion : ES2Type
{
    public ES2_Quaternion() : base(typeof(Quaternion)) { key = 19; }
    public override void Write(object data, ES2Writer writer) { var q = (Quaternion)data; writer.Write(q.x); writer.Write(q.y); writer.Write(q.z); writer.Write(q.w); }
    public override object Read(ES2Reader reader) { return new Quaternion(reader.Read<float>(), reader.Read<float>(), reader.Read<float>(), reader.Read<float>()); }
}

public sealed class ES2_Color : ES2Type
{
    public ES2_Color() : base(typeof(Color)) { key = 20; }
    public override void Write(object data, ES2Writer writer) { var c = (Color)data; writer.Write(c.r); writer.Write(c.g); writer.Write(c.b); writer.Write(c.a); }
    public override object Read(ES2Reader reader) { return new Color(reader.Read<float>(), reader.Read<float>(), reader.Read<float>(), reader.Read<float>()); }
}

public sealed class ES2_Color32 : ES2Type
{
    public ES2_Color32() : base(typeof(Color32)) { key = 21; }
    public override void Write(object data, ES2Writer writer) { var c = (Color32)data; writer.Write(c.r); writer.Write(c.g); writer.Write(c.b); writer.Write(c.a); }
    public override object Read(ES2Reader reader) { return new Color32(reader.Read<byte>(), reader.Read<byte>(), reader.Read<byte>(), reader.Read<byte>()); }
}

public sealed class ES2_Rect : ES2Type
{
    public ES2_Rect() : base(typeof(Rect)) { key = 22; }
    public override void Write(object data, ES2Writer writer) { var r = (Rect)data; writer.Write(r.x); writer.Write(r.y); writer.Write(r.width); writer.Write(r.height); }
    public override object Read(ES2Reader reader) { return new Rect(reader.Read<float>(), reader.Read<float>(), reader.Read<float>(), reader.Read<float>()); }
}

public sealed class ES2_Bounds : ES2Type
{
    public ES2_Bounds() : base(typeof(Bounds)) { key = 23; }
    public override void Write(object data, ES2Writer writer) { var b = (Bounds)data; writer.Write(b.center); writer.Write(b.size); }
    public override object Read(ES2Reader reader) { return new Bounds(reader.Read<Vector3>(), reader.Read<Vector3>()); }
}

public sealed class ES2_Matrix4x4 : ES2Type
{
    public ES2_Matrix4x4() : base(typeof(Matrix4x4)) { key = 24; }

    public override void Write(object data, ES2Writer writer)
    {
        var m = (Matrix4x4)data;
        for (int i = 0; i < 16; i++) writer.Write(m[i]);
    }

    public override object Read(ES2Reader reader)
    {
        var m = new Matrix4x4();
        for (int i = 0; i < 16; i++) m[i] = reader.Read<float>();
        return m;
    }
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

/// <summary>The shader's name and the material's name; reading finds the shader again by name.</summary>
public sealed class ES2_Material : ES2Type
{
    public ES2_Material() : base(typeof(Material)) { key = 26; }

    public override void Write(object data, ES2Writer writer)
    {
        var material = (Material)data;
        writer.Write(material.shader.name);
        writer.Write(material.name);
    }

    public override object Read(ES2Reader reader)
    {
        var material = new Material(Shader.Find(reader.Read<string>()));
        material.name = reader.Read<string>();
        return material;
    }
}

/// <summary>Local position, rotation and scale; reading puts them on a new GameObject's transform.</summary>
public sealed class ES2_Transform : ES2Type
{
    public ES2_Transform() : base(typeof(Transform)) { key = 27; }

    public override void Write(object data, ES2Writer writer)
    {
        var t = (Transform)data;
        writer.Write(t.localPosition);
        writer.Write(t.localRotation);
        writer.Write(t.localScale);
    }

    public override object Read(ES2Reader reader)
    {
        var t = new GameObject().transform;
        t.localPosition = reader.Read<Vector3>();
        t.localRotation = reader.Read<Quaternion>();
        t.localScale = reader.Read<Vector3>();
        return t;
    }
}

public sealed class ES2_Mesh : ES2Type
{
    public ES2_Mesh() : base(typeof(Mesh)) { key = 28; }

    public override void Write(object data, ES2Writer writer)
    {
        var mesh = (Mesh)data;
        writer.Write(mesh.vertices);
        writer.Write(mesh.normals);
        writer.Write(mesh.uv);
        writer.Write(mesh.triangles);
        writer.Write(mesh.boneWeights);
        writer.Write(mesh.bindposes);
    }

    public override object Read(ES2Reader reader)
    {
        var mesh = new Mesh();
        mesh.vertices = reader.Read<Vector3[]>();
        mesh.normals = reader.Read<Vector3[]>();
        mesh.uv = reader.Read<Vector2[]>();
        mesh.triangles = reader.Read<int[]>();
        mesh.boneWeights = reader.Read<BoneWeight[]>();
        mesh.bindposes = reader.Read<Matrix4x4[]>();
        return mesh;
    }
}

public sealed class ES2_BoneWeight : ES2Type
{
    public ES2_BoneWeight() : base(typeof(BoneWeight)) { key = 29; }

    public override void Write(object data, ES2Writer writer)
    {
        var w = (BoneWeight)data;
        writer.Write(w.boneIndex0); writer.Write(w.boneIndex1); writer.Write(w.boneIndex2); writer.Write(w.boneIndex3);
        writer.Write(w.weight0); writer.Write(w.weight1); writer.Write(w.weight2); writer.Write(w.weight3);
    }

    public override object Read(ES2Reader reader)
    {
        var w = new BoneWeight();
        w.boneIndex0 = reader.Read<int>(); w.boneIndex1 = reader.Read<int>(); w.boneIndex2 = reader.Read<int>(); w.boneIndex3 = reader.Read<int>();
        w.weight0 = reader.Read<float>(); w.weight1 = reader.Read<float>(); w.weight2 = reader.Read<float>(); w.weight3 = reader.Read<float>();
        return w;
    }
}

/// <summary>Reading a component adds it to a new GameObject.</summary>
public sealed class ES2_BoxCollider : ES2Type
{
    public ES2_BoxCollider() : base(typeof(BoxCollider)) { key = 30; }
    public override void Write(object data, ES2Writer writer) { var c = (BoxCollider)data; writer.Write(c.center); writer.Write(c.size); }

    public override object Read(ES2Reader reader)
    {
        var c = new GameObject().AddComponent<BoxCollider>();
        c.center = reader.Read<Vector3>();
        c.size = reader.Read<Vector3>();
        return c;
    }
}

public sealed class ES2_CapsuleCollider : ES2Type
{
    public ES2_CapsuleCollider() : base(typeof(CapsuleCollider)) { key = 32; }

    public override void Write(object data, ES2Writer writer)
    {
        var c = (CapsuleCollider)data;
        writer.Write(c.center); writer.Write(c.radius); writer.Write(c.height); writer.Write(c.direction);
    }

    public override object Read(ES2Reader reader)
    {
        var c = new GameObject().AddComponent<CapsuleCollider>();
        c.center = reader.Read<Vector3>();
        c.radius = reader.Read<float>();
        c.height = reader.Read<float>();
        c.direction = reader.Read<int>();
        return c;
    }
}

public sealed class ES2_SphereCollider : ES2Type
{
    public ES2_SphereCollider() : base(typeof(SphereCollider)) { key = 33; }
    public override void Write(object data, ES2Writer writer) { var c = (SphereCollider)data; writer.Write(c.center); writer.Write(c.radius); }

    public override object Read(ES2Reader reader)
    {
        var c = new GameObject().AddComponent<SphereCollider>();
        c.center = reader.Read<Vector3>();
        c.radius = reader.Read<float>();
        return c;
    }
}

public sealed class ES2_MeshCollider : ES2Type
{
    public ES2_MeshCollider() : base(typeof(MeshCollider)) { key = 34; }
    public override void Write(object data, ES2Writer writer) { var c = (MeshCollider)data; writer.Write(c.sharedMesh); writer.Write(c.convex); }

    public override object Read(ES2Reader reader)
    {
        var c = new GameObject().AddComponent<MeshCollider>();
        c.sharedMesh = reader.Read<Mesh>();
        c.convex = reader.Read<bool>();
        return c;
    }
}

public sealed class ES2_SkinnedMeshRenderer : ES2Type
{
    public ES2_SkinnedMeshRenderer() : base(typeof(SkinnedMeshRenderer)) { key = 35; }
    public override void Write(object data, ES2Writer writer) { writer.Write(((SkinnedMeshRenderer)data).sharedMesh); }

    public override object Read(ES2Reader reader)
    {
        var r = new GameObject().AddComponent<SkinnedMeshRenderer>();
        r.sharedMesh = reader.Read<Mesh>();
        return r;
    }
}
