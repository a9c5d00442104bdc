/*
 * Autosaves the novel every autoSaveIntervalInSeconds (300 by default), and also at each scenario
 * start and whenever the app pauses. Start polls once per frame until a novel exists and only then
 * subscribes and starts the timer. StopAllCoroutines runs before each restart, so only one timer
 * loop is alive and the interval always counts from the latest save.
 */
using System.Collections;
using NovelData;
using UnityEngine;

public class AutoSaveController : MonoBehaviour
{
	[SerializeField]
	private float autoSaveIntervalInSeconds = 300f;

	private IEnumerator Start()
	{
		while (NovelController.Instance.Novel == null)
		{
			yield return null;
		}
		NovelController.Instance.Novel.OnScenarioStart += OnScenarioStart;
		StartCoroutine(PeriodicAutoSave());
	}

	private void OnScenarioStart(string scriptId, string label)
	{
		StopAllCoroutines();
		SaveManager.Instance.AutoSave(NovelController.Instance.Novel.Save());
		StartCoroutine(PeriodicAutoSave());
	}

	private void OnApplicationPause(bool pauseState)
	{
		// Before Start has found the novel there is nothing to save, and Start starts the timer.
		if (NovelController.Instance.Novel == null) return;
		if (pauseState)
		{
			SaveManager.Instance.AutoSave(NovelController.Instance.Novel.Save());
			StopAllCoroutines();
			return;
		}
		StartCoroutine(PeriodicAutoSave());
	}

	private IEnumerator PeriodicAutoSave()
	{
		while (true)
		{
			yield return new WaitForSeconds(autoSaveIntervalInSeconds);
			SaveManager.Instance.AutoSave(NovelController.Instance.Novel.Save());
		}
	}

	private void OnDestroy()
	{
		StopAllCoroutines();
	}
}
