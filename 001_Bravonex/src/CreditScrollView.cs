using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Holds the credit XML and the item prefab for the staff list.
/// </summary>
public class CreditScrollView : MonoBehaviour
{
	[SerializeField]
	TextAsset creditXML;
	[SerializeField]
	GameObject staffItemPrefab;
	[SerializeField]
	float space;

    XDocument creditDoc;
    List<GameObject> itemList = new List<GameObject>();
}
