/*
 * Makes child buttons act as one choice. Value is the selected index, and setting it disables the
 * button at that index and enables the rest. A click sets Value to that button's index and then
 * calls OnUserValueChanged, which setting Value from code does not do.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ralviRenButtonSet : MonoBehaviour
{
	int _value;

	public int Value
	{
		set
		{
			_value	= value;
			SetButton();
		}
		get
		{
			return _value;
		}
	}
	


	public Action<int>	OnUserValueChanged;

    void Awake()
    {
		SetButton();
        int i = 0;

        // Indices come from GetComponentsInChildren, while SetButton counts direct children, so
        // they match only when each direct child holds one Button in the same order.
        foreach (Button button in GetComponentsInChildren<Button>())
        {
            // j copies i so each listener keeps its own index rather than the final count.
            int j = i;
            button.onClick.AddListener(() =>
			{
				Value	= j;
				if (OnUserValueChanged != null)
				{
					OnUserValueChanged(j);
				}
			});
            i++;
        }
    }

    void SetButton()
    {
        int i = 0;
        // Every direct child must have a Button, or GetComponent returns null here. Example: three
        // children and Value 1 disable the second button.
        foreach (Transform t in this.transform)
        {
            if (_value == i)
            {
                t.GetComponent<Button>().interactable = false;
            }
            else
            {
                t.GetComponent<Button>().interactable = true;
            }
            i++;
        }
    }
}
