/*
 * Sets the dialog template paths, the starting life and the save slot count in Awake, before other
 * scripts' Start.
 */
using UnityEngine;

public class DialogInit : MonoBehaviour {
	void Awake () {
        ralviRen.ralviRenDialog.ResourcePath = "__GENERAL/Dialog/DialogTemplate";
        ralviRen.ralviRenDialogButton.PrefabPath = "__GENERAL/Dialog/DialogButtonTemplate";
        NovelData.SaveStructure.GeneralSaveData.InitialLife = 200;
        NovelData.SaveManager.SaveSlotNumber = 3;
	}
}
