/*
 * Per-frame pump for MainThreadQueue: it starts the coroutines queued since the last frame, then
 * runs one queued main-thread job. Nothing is pumped until Create has been called.
 */
using UnityEngine;
using Bravonex.Lib.Thread;

public class BravonexThreadTrigger : MonoBehaviour {
	private static BravonexThreadTrigger _instance = null;

	void Update() {
		foreach (var ie in MainThreadQueue.Instance.Coroutines) {
			StartCoroutine (ie);
		}
		MainThreadQueue.Instance.Update();
	}

	void OnDestroy() {
		_instance = null;
	}

	public static void Create () {
		if (_instance == null) {
			var objName = typeof(BravonexThreadTrigger).Name;
			var go = new GameObject (objName);
			_instance = go.AddComponent<BravonexThreadTrigger> ();
		}
	}
}
