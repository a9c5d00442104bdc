/*
 * Builds one backlog line from the prefab under parent. A non-empty speaker goes on its own line
 * above the body, and each literal backslash-n in the body becomes a line break.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BackLogItem : MonoBehaviour
{
	private static readonly string PrefabPath = "NovelScene/BackLog/BackLogItem";

	public static GameObject Create(GameObject parent, string speaker, string body, Action onClick)
	{
		GameObject itemObject = ralviRen.ralviRenTools.AddChild(parent, Resources.Load<GameObject>(PrefabPath));
		itemObject.GetComponent<Text>().text = ((!string.IsNullOrEmpty(speaker)) ? (speaker + "\r\n" + body.Replace("\\n", "\r\n")) : body.Replace("\\n", "\r\n"));
		return itemObject;
	}
}
