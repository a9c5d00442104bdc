// Part of the Unity stand-in: plain mesh, bone-weight, collider and skinned-renderer types (the Easy Save handlers name them).
namespace UnityEngine
{
    public class Mesh : Object { }

    public struct BoneWeight { }

    public class BoxCollider : Component { }

    public class SphereCollider : Component { }

    public class CapsuleCollider : Component { }

    public class MeshCollider : Component { }

    public class SkinnedMeshRenderer : Component { }
}
