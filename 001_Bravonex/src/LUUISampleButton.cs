/*
 * Demonstrates the dialog API from a button: a dialog closed by outside taps, with one button
 * stacking a second dialog above it and another closing it while keeping the backdrop for a
 * follow-up. Awake installs the same Animator-based steps as ralviRenRoot, replacing whichever was
 * set earlier.
 */
using UnityEngine;
using System.Collections;
using ralviRen;
using UnityEngine.UI;
using System.Collections.Generic;

public class LUUISampleButton : MonoBehaviour {

	void Awake() {
		var support = new ralviRenDialogAnimationSupport ();
		support.DialogAppearAction = (obj, enableAct) => {
			obj.GetComponent<Animator>().SetBool("Visible", true);
			obj.StartCoroutine(DelayedActionWithCondition(() => obj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Invisible"), () => enableAct()));
		};

		support.DialogDisappearAction = (obj, enableAct) => {
			obj.GetComponent<Animator>().SetBool("Visible", false);
			obj.StartCoroutine(DelayedActionWithCondition(() => obj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Visible"), () => enableAct()));
		};

		ralviRenDialogManager.Instance.DialogAnimationSettingDefault = support;
	}

	
	IEnumerator DelayedActionWithCondition(System.Func<bool> delayConditionGetter, System.Action action)
	{
		while (delayConditionGetter())
		{
			yield return null;
		}

		action();
	}

	void Start () {
        GetComponent<Button> ().onClick.AddListener (() => {
            var builder = new ralviRenDialogBuilder();
            builder
                // ダイアログのタイトルをセット
                .SetTitle("Test Dialog")
                // ダイアログのBodyをセット
                .SetBody("何もせずにダイアログを閉じるには、ダイアログ外部をタップすること")
                // ダイアログに対しての行動（ポジティブアクション）がなければ、無地の画面をタップするだけで、ダイアログを閉じることができる。
                .SetCloseWhenOutsideClicked()
                .AddButton("PushDialog", () => 
                    {
                        // Returning false keeps the first dialog open, so this one gets its own
                        // backdrop pushed above it and outside taps close only the top one.
                        var builder2 = new ralviRenDialogBuilder();
                        builder2.SetTitle("Newer Dialog")
                            .SetBody("ダイアログの上に重ねてダイアログを表示する例。閉じるにはダイアログ外部をタップ。")
                            .SetCloseWhenOutsideClicked().Build();

                        // ダイアログが閉じないように
                        return false;
                    })
                .AddButton("SuccessiveDialog", () => true, true, () => 
                    {
                        Debug.Log("Showing");
                        // Runs after the first dialog is destroyed; since it closed with the
                        // backdrop kept, this dialog reuses that backdrop.
                        var builder3 = new ralviRenDialogBuilder();
                        builder3
                            .SetTitle("Second")
                            .SetBody("ダイアログを閉じたあと、半透明背景を消さずに続いて新たなダイアログを表示する例。閉じるにはダイアログ外部をタップ。")
                            .SetCloseWhenOutsideClicked()
                            .Build();
                    })
                .SetHorizontalButtonStyle()  // ダイアログのボタンが横に並んで表示される
                .Build();
        });
	}
}
