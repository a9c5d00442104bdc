using UnityEngine;

namespace Bravonex.Layers
{
	/// <summary>
	/// Shifts the layer it is added to by a pixel offset from where it stood (quake effects).
	/// </summary>
	public class BravonexMove : MonoBehaviour, IEffectController
	{
		Vector3 origin;

		/// <summary>
		/// Offset in pixels.
		/// </summary>
		public Vector2 Position
		{
			set
			{
				transform.localPosition = origin + (Vector3)(value / Utility.PixelsToUnits);
			}
		}

		public void DestroySelf()
		{
			transform.localPosition = origin;
			Destroy(this);
		}

		void Awake()
		{
			origin = transform.localPosition;
		}
	}
}
