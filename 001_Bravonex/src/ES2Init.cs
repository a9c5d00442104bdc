/*
 * Fills ES2TypeManager's type table with one ES2Type handler per supported type, keyed by the
 * System.Type it handles. Init replaces the whole table with a new dictionary first, so handlers
 * registered earlier elsewhere are dropped, and calling it again rebuilds the same table. The
 * component runs Init in Awake, in edit mode as well because of ExecuteInEditMode, and removes its
 * own GameObject in Start.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class ES2Init : MonoBehaviour {
	public void Awake() {
		Init();
	}

	public void Start() {
		// Application.isEditor is true in the editor even in play mode, so there the object is
		// always removed with DestroyImmediate; Destroy can't be used from edit mode.
		if (Application.isEditor) DestroyImmediate(gameObject); else Destroy(gameObject);
	}

	public static void Init() {
		ES2TypeManager.types = new System.Collections.Generic.Dictionary<Type, ES2Type>();

		// Add your ES2Types below. ie: ES2TypeManager.types[typeof(Myclass)] = new ES2_Myclass();
		ES2TypeManager.types[typeof(Vector2)] = new ES2_Vector2();
		// Indexer assignment overwrites, so if a type were listed twice the last handler would
		// win.
		ES2TypeManager.types[typeof(Vector3)] = new ES2_Vector3();
		ES2TypeManager.types[typeof(Vector4)] = new ES2_Vector4();
		ES2TypeManager.types[typeof(Texture2D)] = new ES2_Texture2D();
		ES2TypeManager.types[typeof(Quaternion)] = new ES2_Quaternion();
		ES2TypeManager.types[typeof(Mesh)] = new ES2_Mesh();
		ES2TypeManager.types[typeof(Color)] = new ES2_Color();
		ES2TypeManager.types[typeof(Color32)] = new ES2_Color32();
		ES2TypeManager.types[typeof(Material)] = new ES2_Material();
		ES2TypeManager.types[typeof(Rect)] = new ES2_Rect();
		ES2TypeManager.types[typeof(Bounds)] = new ES2_Bounds();
		ES2TypeManager.types[typeof(Transform)] = new ES2_Transform();
		ES2TypeManager.types[typeof(BoxCollider)] = new ES2_BoxCollider();
		ES2TypeManager.types[typeof(CapsuleCollider)] = new ES2_CapsuleCollider();
		ES2TypeManager.types[typeof(SphereCollider)] = new ES2_SphereCollider();
		ES2TypeManager.types[typeof(MeshCollider)] = new ES2_MeshCollider();
		ES2TypeManager.types[typeof(bool)] = new ES2_bool();
		ES2TypeManager.types[typeof(byte)] = new ES2_byte();
		ES2TypeManager.types[typeof(char)] = new ES2_char();
		ES2TypeManager.types[typeof(decimal)] = new ES2_decimal();
		ES2TypeManager.types[typeof(double)] = new ES2_double();
		ES2TypeManager.types[typeof(float)] = new ES2_float();
		ES2TypeManager.types[typeof(int)] = new ES2_int();
		ES2TypeManager.types[typeof(long)] = new ES2_long();
		ES2TypeManager.types[typeof(short)] = new ES2_short();
		ES2TypeManager.types[typeof(string)] = new ES2_string();
		ES2TypeManager.types[typeof(uint)] = new ES2_uint();
		ES2TypeManager.types[typeof(ulong)] = new ES2_ulong();
		ES2TypeManager.types[typeof(ushort)] = new ES2_ushort();
		// This entry is keyed on typeof(Enum) itself, not on each concrete enum type.
		ES2TypeManager.types[typeof(Enum)] = new ES2_Enum();
		ES2TypeManager.types[typeof(Matrix4x4)] = new ES2_Matrix4x4();
		ES2TypeManager.types[typeof(BoneWeight)] = new ES2_BoneWeight();
		ES2TypeManager.types[typeof(SkinnedMeshRenderer)] = new ES2_SkinnedMeshRenderer();
		ES2TypeManager.types[typeof(sbyte)] = new ES2_sbyte();
		// Sprite's handler writes the sprite's texture and rect, so those types need their own
		// entries above.
		ES2TypeManager.types[typeof(Sprite)] = new ES2_Sprite();
		// End your ES2Types

	}
}
