using UnityEngine;
using UnityEngine.UI;
using NovelData;

public class LifePointLabel : MonoBehaviour
{
    Text text;
    /// <summary>
    /// Starts at -1 so the first Update always writes the label.
    /// </summary>
    int lifePoint = -1;

	// Use this for initialization
	void Awake ()
	{
	    text = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update ()
	{
	    var newLifePoint = SaveManager.Instance.CurrentLife;
        // Skips the text write while the value is unchanged.
        if(newLifePoint == lifePoint)
        {
            return;
        }
        text.text = newLifePoint.ToString();
        lifePoint = newLifePoint;
    }
}
