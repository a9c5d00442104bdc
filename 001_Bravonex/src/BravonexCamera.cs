using UnityEngine;
using Bravonex;

[RequireComponent(typeof(Camera))]
public class BravonexCamera : BravonexBehaviour, Prefabable
{
    Vector2 cameraSize;
    public Vector2 CameraSize {
        get {
            return cameraSize;
        }
        set {
            cameraSize = value;

            Camera camera = GetComponent<Camera>();
            camera.rect = new Rect(0, 0, Screen.width, Screen.height);
            // Orthographic size is half the view height in world units; e.g. 720 pixels high gives
            // 360 / PixelsToUnits.
            camera.orthographicSize = cameraSize.y / (Utility.PixelsToUnits * 2f);
        }
    }
	public virtual void RestartRendering() {}

	public virtual void StopRendering() {}

	public virtual void OnCreate () {
        Camera camera = GetComponent<Camera> ();
        camera.backgroundColor = Color.clear;
        if (ImageManager != null) {
            // Renders only the image layer, and only when an image manager exists.
            camera.cullingMask = 1 << ImageManager.ImageLayer;
        }
        camera.orthographic = true;
        camera.orthographicSize = 3.6f;
        // A near plane below zero keeps objects at the camera's own depth inside the one-unit clip
        // range.
        camera.nearClipPlane = -0.5f;
        camera.farClipPlane = 0.5f;
        camera.useOcclusionCulling = false;
	}

	protected virtual void OnDestroy () {
        Utility.DestroyFamily(gameObject);
	}
}
