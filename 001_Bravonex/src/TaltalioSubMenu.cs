/*
 * Closes the sub menu: it plays the button and character tweens in reverse, blocks touches with a
 * clear screen, and destroys the menu when its alpha tween finishes.
 */
using ralviRen;
using UnityEngine;

public class TaltalioSubMenu : MonoBehaviour
{
    [SerializeField]
    GameObject buttonsRoot;
    [SerializeField]
    GameObject chara;

    public void OnCloseButton()
    {
        foreach (var item in buttonsRoot.GetComponentsInChildren<TweenBase>())
        {
            item.StartReverse();
        }
        foreach (var item in chara.GetComponents<TweenBase>())
        {
            item.StartReverse();
        }

        ralviRenTouchBlockScreen.Create(gameObject, Color.clear);
        TweenAlpha.Begin(gameObject, .3f, 0f,.16f).OnFinish = () =>
        {
            Destroy(gameObject);
        };
    }
}
