/*
 * Declares an object with a single OnCreate hook.
 */
using UnityEngine;

namespace Bravonex
{
	public interface Prefabable
	{
		void OnCreate ();
	}
}
