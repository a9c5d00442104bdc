/*
 * Relays a press on this UI object to one onPress callback. It fires either when the pointer goes
 * down or when it comes back up, as the inspector flag picks, and nothing fires while onPress is
 * null.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class OnPressListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private static OnPressListener _instance ;

    public static OnPressListener Instance{
        get{
            return _instance;
        }
    }

    public Action onPress;
    /// <summary>
    /// True fires onPress on pointer down; false waits for the pointer to be released instead.
    /// </summary>
    [SerializeField] private bool proceedInPointerDown = true;

    private void Awake() {
        // Each Awake overwrites the shared reference, so with several listeners in a scene
        // Instance points at the one that woke last.
        _instance = this;
    }
    
    public void OnPointerDown(PointerEventData eventData){

        if(onPress != null)
        {
            if(proceedInPointerDown)
            {
                onPress();
            }
        }
    }
    
    public void OnPointerUp(PointerEventData eventData){

        if(onPress != null)
        {
            if(!proceedInPointerDown)
            {
                onPress();
            }
        }
    }

}
