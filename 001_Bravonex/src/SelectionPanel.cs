/*
 * Builds one choice button per option under this panel. Choosing any of them runs that option's
 * Call and then destroys the whole panel, so the panel goes away after a choice.
 */
using UnityEngine;
using System.Collections;
using ralviRen;
using Bravonex.Scenario;
using System.Collections.Generic;

public class SelectionPanel : MonoBehaviour {

    [SerializeField]
    private GameObject selectionItemPrefab;    


	public void CreateSelection (IEnumerable<Bravonex.Scenario.Option> options) {

        foreach (Bravonex.Scenario.Option option in options)
        {
            GameObject instance =  ralviRenTools.AddChild(gameObject, selectionItemPrefab);
            // A local copy gives each click listener its own option to capture.
            Bravonex.Scenario.Option _option = option;
            instance.GetComponent<SelectionItem>().button.onClick.AddListener(() =>
            {
                _option.Call();
                Destroy(gameObject);
            });
            instance.GetComponentInChildren<SelectionItem>().text.text = _option.Text;
        }
	}
	
}
