/*
 * Keeps the render texture shown on this RawImage. SetTexture destroys the texture it held before
 * and whitens the image when none was held. FinishChasingBacklog clears and hides the image and
 * destroys the held texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class NovelTemporaryImage : MonoBehaviour {
	RenderTexture currentRenderTexture = null;
  private static NovelTemporaryImage _instance = null;
  public static NovelTemporaryImage Instance {
    get {
      return _instance;
    }
  }
  void Awake () {
    _instance = this;
  }
  public void SetTexture(RenderTexture texture) {
    GetComponent<RawImage>().texture = texture;
    if (currentRenderTexture) {
      Destroy(currentRenderTexture);
    }
    else {
      GetComponent<RawImage>().color = Color.white;
    }
    currentRenderTexture = texture;
    GetComponent<RawImage>().texture = texture;
  }
  public void FinishChasingBacklog() {
    GetComponent<RawImage>().texture = null;
    GetComponent<RawImage>().color = Color.clear;
    if (currentRenderTexture) {
    	Destroy(currentRenderTexture);
    }
  }
}
