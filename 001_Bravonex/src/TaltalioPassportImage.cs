/*
 * Every second, switches the display between the life points and a passport badge, based on the
 * owned items and the current scenario. Owning passport100 shows the gold pass; a passport for the
 * current scenario shows the silver one. The checks follow those of the chapter start panel,
 * except that the passport matching the selected character index is not looked at here.
 */
using UnityEngine;
using System.Collections;
using NovelData;
using UnityEngine.UI;

public class TaltalioPassportImage : MonoBehaviour {
	[SerializeField] private CanvasGroup pointCanvasGroup;
	[SerializeField] private CanvasGroup passportCanvasGroup;
	[SerializeField] private Image goldPass;
	[SerializeField] private Image silverPass;

	private IEnumerator Start() {
		// The loop runs for as long as this object is active. The first check waits one second, so
		// until then the inspector state shows.
		while (true) {
            yield return new WaitForSeconds(1f);
            if (SaveManager.Instance.nonConsumableItems.Contains("passport100"))
            {
                this.pointCanvasGroup.alpha = 0f;
                this.passportCanvasGroup.alpha = 1f;
                this.goldPass.color = Color.white;
                this.silverPass.color = Color.clear;
            }
            else
            {
                var currentNovelName = MultiLanguageNovelController.Instance.ScenarioID;
                // Scenario names are matched by substring, first match only. Without that
                // scenario's passport, the points show and the pass colors are left as they were.
                if (currentNovelName.Contains("cain")) {
                    if (SaveManager.Instance.nonConsumableItems.Contains("passport0")) {
                        this.pointCanvasGroup.alpha = 0f;
                        this.passportCanvasGroup.alpha = 1f;
                        this.goldPass.color = Color.clear;
                        this.silverPass.color = Color.white;
                    }
                    else {
                        this.pointCanvasGroup.alpha = 1f;
						this.passportCanvasGroup.alpha = 0f;
                    }
                }
                else if (currentNovelName.Contains("yuie")) {
                    if (SaveManager.Instance.nonConsumableItems.Contains("passport1")) {
                        this.pointCanvasGroup.alpha = 0f;
                        this.passportCanvasGroup.alpha = 1f;
                        this.goldPass.color = Color.clear;
                        this.silverPass.color = Color.white;
                    }
                    else {
                        this.pointCanvasGroup.alpha = 1f;
						this.passportCanvasGroup.alpha = 0f;
                    }
                }
                else if (currentNovelName.Contains("tomoyuki")) {
                    if (SaveManager.Instance.nonConsumableItems.Contains("passport2")) {
                        this.pointCanvasGroup.alpha = 0f;
                        this.passportCanvasGroup.alpha = 1f;
                        this.goldPass.color = Color.clear;
                        this.silverPass.color = Color.white;
                    }
                    else {
                        this.pointCanvasGroup.alpha = 1f;
						this.passportCanvasGroup.alpha = 0f;
                    }
                }
                else if (SaveManager.Instance.nonConsumableItems.Count > 0) {
                    this.pointCanvasGroup.alpha = 0f;
                    this.passportCanvasGroup.alpha = 1f;
                    this.goldPass.color = Color.clear;
                    this.silverPass.color = Color.white;
                }
                else {
                    // With no items at all, only the points show.
                    this.pointCanvasGroup.alpha = 1f;
                    this.passportCanvasGroup.alpha = 0f;
                }
                
            }
        }
	}
}
