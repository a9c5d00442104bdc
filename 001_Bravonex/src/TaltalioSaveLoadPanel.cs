/*
 * Switches the panel between modes: setting IsLoad shows the matching header image and sets the
 * child feeder's isSaving to the opposite value.
 */
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

public class TaltalioSaveLoadPanel : MonoBehaviour
{
    [SerializeField]
    GameObject saveImage = default(GameObject);
    [SerializeField]
    GameObject loadImage = default(GameObject);

    public bool IsLoad {
        set
        {
            saveImage.SetActive(!value);
            loadImage.SetActive(value);
            GetComponentInChildren<TaltalioSaveDataScrollViewItemFeeder>().isSaving = !value;
        }
    }
}
