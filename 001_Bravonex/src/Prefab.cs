using UnityEngine;
using Bravonex;

/// <summary>
/// Creates a component of type T on a new GameObject. The object is named and put under its parent
/// before OnCreate runs, so OnCreate may look up its parents (for example the NovelManager).
/// </summary>
public static class Prefab<T> where T : MonoBehaviour, Prefabable
{
	public static T Create(string name)
	{
		return Create(name, null);
	}

	public static T Create(string name, GameObject parent)
	{
		return Setup(new GameObject(name), parent);
	}

	/// <summary>
	/// Same as Create, on a quad primitive (mesh renderer and collider included).
	/// </summary>
	public static T CreateQuad(string name, GameObject parent)
	{
		var obj = GameObject.CreatePrimitive(PrimitiveType.Quad);
		obj.name = name;
		return Setup(obj, parent);
	}

	static T Setup(GameObject obj, GameObject parent)
	{
		if (parent != null)
		{
			obj.transform.SetParent(parent.transform, false);
		}
		var component = obj.AddComponent<T>();
		component.OnCreate();
		return component;
	}
}
