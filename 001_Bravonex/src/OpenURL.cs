/*
 * Opens the url field through Application.OpenURL, e.g. from a button event.
 */
using UnityEngine;

public class OpenURL : MonoBehaviour
{
    public string url;

    public void Open()
    {
        Application.OpenURL(url);
    }
}
