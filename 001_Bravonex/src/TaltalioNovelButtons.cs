/*
 * Shows the in-novel menu button and slides the side menu in and out with tagged tweens. While the
 * menu is open, the next novel press is taken over once to close it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaltalioNovelButtons : MonoBehaviour
{
    [SerializeField] private GameObject menuButton;
    [SerializeField] private GameObject sideMenu;
    [SerializeField] private AudioClip onMenuClose;

    // Use this for initialization
    void Start()
    {
        // Hides these buttons whenever the message window is hidden.
        NovelProceedingGatekeeper.Instance.OnMessageWindowHide += hiding =>
        {
            Debug.Log(hiding);
            this.GetComponent<CanvasGroup>().alpha = hiding ? 0f : 1f;
        };
    }

    public void OnMenuButton()
    {
        this.menuButton.GetComponent<Button>().interactable = false;
        this.sideMenu.GetTweenWithTag(TweenTag.Appear).enabled = true;
        this.gameObject.GetTweenWithTag(TweenTag.Appear).enabled = true;

        NovelProceedingGatekeeper.Instance.OnceOnPressOverride = () =>
        {
            this.CloseMenu(true);
        };
    }

    public void CloseMenu(bool fadeInButtons) {
        // Clears the one-time press override, so closing by button does not leave it set.
        NovelProceedingGatekeeper.Instance.RemoveOncePress();
        NovelSoundEffect.Instance.Play(this.onMenuClose);
        this.menuButton.GetComponent<Button>().interactable = true;
        this.sideMenu.GetTweenWithTag(TweenTag.Disappear).enabled = true;
        
        // When false, only the side menu leaves, and this object's own tween does not run.
        if (fadeInButtons) {
            this.gameObject.GetTweenWithTag(TweenTag.Disappear).enabled = true;
        }
    }
}
