/*
 * Shows an unlocked gallery thumbnail: sets its sprite, enables its button and, if a detail object
 * exists, writes the count, such as "2/3".
 */
using UnityEngine;
using UnityEngine.UI;

public class CGItem : MonoBehaviour
{
	[SerializeField] private GameObject detail;

    public void Unlock(Sprite sprite, int unlockedDifs, int maxDifs)
    {
        if (detail != null)
        {
            detail.SetActive(true);
            detail.GetComponentInChildren<Text>().text = unlockedDifs.ToString() + "/" + maxDifs.ToString();
        }
        GetComponent<Image>().sprite = sprite;
        GetComponent<Button>().interactable = true;
    }
}
