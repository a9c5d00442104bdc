/*
 * Plays an optional clip through NovelSoundEffect.Instance on pointer down and on click; a null
 * clip is skipped.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SoundEventTrigger : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
    [SerializeField]
    AudioClip onDown;

    [SerializeField]
    AudioClip onClick;
    
    /// <summary>
    /// NovelSoundEffect has one AudioSource, so the click sound replaces the down sound from the
    /// same press.
    /// </summary>
    public void OnPointerClick ( PointerEventData ped  )
    {
        if ( onClick != null )
        {
            NovelSoundEffect.Instance.Play ( onClick );
        }
    }

    public void OnPointerDown(PointerEventData ped)
    {
        if ( onDown != null )
        {
            NovelSoundEffect.Instance.Play ( onDown );
        }
    }
}
