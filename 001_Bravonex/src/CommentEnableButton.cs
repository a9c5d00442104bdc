/*
 * Shows the on or off sprite for the comment-enable setting, applying the current value in Awake
 * before it registers as a config observer. A click flips that setting and saves it; other fields
 * are ignored.
 */
using NovelData;
using UnityEngine;
using UnityEngine.UI;

public class CommentEnableButton : MonoBehaviour, IConfigObserver {

  [SerializeField]
  Sprite onSprite;

  [SerializeField]
  Sprite offSprite;

  void Awake() {
    OnBoolValueChange(ConfigCenter.CommentEnable, ConfigCenter.Instance.GetBoolField(ConfigCenter.CommentEnable));
    ConfigCenter.Instance.AddObserver(this);
  }

  void OnDestroy() {
    ConfigCenter.Instance.RemoveObserver(this);
  }

  public void OnBoolValueChange(string field, bool value) {
    if (field != ConfigCenter.CommentEnable) return;
    GetComponent<Image>().sprite = value ? onSprite : offSprite;
  }

  public void OnFloatValueChange(string field, float value) {
  }

  public void OnStringValueChange(string field, string value) { }

  public void OnClick() {
    ConfigCenter.Instance.SetBoolField(ConfigCenter.CommentEnable, !ConfigCenter.Instance.GetBoolField(ConfigCenter.CommentEnable));
    ConfigCenter.Instance.SaveSettings();
  }
}
