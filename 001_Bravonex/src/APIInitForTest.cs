/*
 * Before anything else runs, initializes the story API with the base URL, user ID, novel ID and
 * version, and sets the dialog prefab paths.
 */
using UnityEngine;
using ralviRen;
using LanmeTia.Networking;
using NovelData;

public class APIInitForTest : MonoBehaviour
{
	private void Awake()
	{
		LanmeTia.Networking.NovelAPI.Init(NovelConstants.Instance.APIBaseUrl, SaveManager.Instance.User_ID, NovelConstants.Instance.NovelId, NovelConstants.Instance.Version);
		ralviRenDialog.ResourcePath = "Dialog/DialogTemplate";
		ralviRenDialogButton.PrefabPath = "Dialog/DialogButtonTemplate";
	}
}
