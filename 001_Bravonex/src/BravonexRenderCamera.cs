using UnityEngine;
using Bravonex;
using Bravonex.Helper;

/// <summary>
/// An orthographic camera that renders into its own render texture, or to the screen while it has
/// none: the main camera and the base of every layer.
/// </summary>
[RequireComponent(typeof(Camera))]
public class BravonexRenderCamera : BravonexBehaviour, Prefabable, IRenderTextureWrapper
{
    RenderTexture texture;

    /// <summary>
    /// Setting it makes the camera render into it.
    /// </summary>
    public RenderTexture Texture {
        get {
            return texture;
        }
        set {
            texture = value;
            GetComponent<Camera>().targetTexture = value;
        }
    }

    public void CreateTexture(Vector2 size) {
        RemoveRenderTexture();
        var tex = new RenderTexture((int)size.x, (int)size.y, 0);
        tex.Create();
        Texture = tex;
    }

    public void Render() {
        GetComponent<Camera>().Render();
    }

    /// <summary>
    /// Renders once into a temporary target of the given size and reads it back; the caller owns
    /// the result.
    /// </summary>
    public Texture2D SnapScreen(Vector2 size) {
        Camera camera = GetComponent<Camera>();
        var target = RenderTexture.GetTemporary((int)size.x, (int)size.y, 0);
        var previousTarget = camera.targetTexture;
        camera.targetTexture = target;
        camera.Render();
        camera.targetTexture = previousTarget;

        var previous = RenderTexture.active;
        RenderTexture.active = target;
        var shot = new Texture2D(target.width, target.height, TextureFormat.RGB24, false);
        shot.ReadPixels(new Rect(0, 0, target.width, target.height), 0, 0);
        shot.Apply();
        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(target);
        return shot;
    }

    /// <summary>
    /// Lets go of the own texture without destroying it and gives it back; a target set on the
    /// camera by someone else stays.
    /// </summary>
    public RenderTexture UnsetRenderTexture() {
        var tex = texture;
        texture = null;
        Camera camera = GetComponent<Camera>();
        if (camera.targetTexture == tex) {
            camera.targetTexture = null;
        }
        return tex;
    }

    public void RemoveRenderTexture() {
        var tex = UnsetRenderTexture();
        if (tex != null) {
            tex.Release();
            Destroy(tex);
        }
    }

    void IRenderTextureWrapper.Remove() {
        RemoveRenderTexture();
    }

    protected virtual void Awake() {
    }

    Vector2 cameraSize;
    public Vector2 CameraSize {
        get {
            return cameraSize;
        }
        set {
            cameraSize = value;

            Camera camera = GetComponent<Camera>();
            camera.rect = new Rect(0, 0, 1, 1);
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
