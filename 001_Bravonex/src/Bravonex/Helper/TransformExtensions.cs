/*
 * Sets single components of a Transform's local position or scale while keeping the rest. Vector3
 * is a value type, so each public method reads the property, changes that copy through a private
 * helper and writes it back in one assignment.
 */
using UnityEngine;

namespace Bravonex.Helper
{
public static class TransformExtensions
{
	/// <summary>
	/// The change only lands when the caller assigns the returned vector back.
	/// </summary>
	private static Vector3 AssignVectorX(Vector3 u, float x)
	{
		u.x = x;
		return u;
	}
	
	private static Vector3 AssignVectorY(Vector3 u, float y)
	{
		u.y = y;
		return u;
	}
	
	private static Vector3 AssignVectorZ(Vector3 u, float z)
	{
		u.z = z;
		return u;
	}
	
	private static Vector3 AssignVector3(Vector3 u, Vector2 v)
	{
		u.x = v.x;
		u.y = v.y;
		return u;
	}
	
	private static Vector3 AssignVector3(Vector3 u, Vector2 v, float z)
	{
		u.x = v.x;
		u.y = v.y;
		u.z = z;
		return u;
	}
	
	

	public static void AssignX(this Transform transform, float x)
	{
		transform.localPosition = AssignVectorX (transform.localPosition, x);
	}

	public static void AssignY(this Transform transform, float y)
	{
		transform.localPosition = AssignVectorY (transform.localPosition, y);
	}

	public static void AssignZ(this Transform transform, float z)
	{
		transform.localPosition = AssignVectorZ (transform.localPosition, z);
	}

	/// <summary>
	/// Leaves z unchanged, unlike the overload that takes z.
	/// </summary>
	public static void AssignPosition(this Transform transform, Vector2 v)
	{
		transform.localPosition = AssignVector3(transform.localPosition, v);
	}

	public static void AssignPosition(this Transform transform, Vector2 v, float z)
	{
		transform.localPosition = AssignVector3(transform.localPosition, v, z);
	}

	/// <summary>
	/// Also forces z to 1, so AssignScale(2) gives (2, 2, 1).
	/// </summary>
	public static void AssignScale(this Transform transform, float r)
	{
		transform.localScale = AssignVector3(transform.localScale, new Vector2(r, r), 1.0f);
	}

	public static void AssignScale(this Transform transform, Vector2 v)
	{
		transform.localScale = AssignVector3(transform.localScale, v, 1.0f);
	}


	/// <summary>
	/// A 512×256 texture with ratio 100 gives scale (5.12, 2.56, 1).
	/// </summary>
	public static void AttachTexture(this Transform transform, Texture tex, float ratio)
	{
		transform.AssignScale(new Vector2(tex.width, tex.height) / ratio);
	}
}

} // / Bravonex.Helper
