/*
 * Shows the pressed sprite on this object's Image while a pointer is held on it, and the normal
 * sprite again on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollHandlePress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    [SerializeField]
    private Sprite normal;
    [SerializeField]
    private Sprite pressed;

    public void OnPointerDown(PointerEventData eventData)
    {
        GetComponent<Image>().sprite = pressed;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        GetComponent<Image>().sprite = normal;
    }
}
