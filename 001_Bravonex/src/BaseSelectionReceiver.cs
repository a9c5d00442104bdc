/*
 * Waits until the controller's NovelManager exists and then subscribes to its selection event. On
 * each selection it presses the proceeding gatekeeper if the novel is skipping, then spawns a
 * selection panel under the controller and builds it from the options.
 */
using System.Collections;
using System.Collections.Generic;
using Bravonex.Scenario;
using UnityEngine;
using ralviRen;

/// <summary>
/// 選択肢をすぐに実装できるクラス
/// </summary>
public class BaseSelectionReceiver : MonoBehaviour {

  [SerializeField]
  protected GameObject selectionPanelPrefab;

  [SerializeField]
  protected NovelUI.BaseNovelController novelController;


  IEnumerator Start() {

    // Novel is only set when the controller's load callback runs, so this polls once per frame
    // before subscribing.
    while (novelController.Novel == null) {
      yield return null;
    }

    novelController.Novel.OnSelectStart += OnSelection;
  }

  protected virtual void OnNovelStart(NovelManager novel) { }

  //選択肢遷移時
  protected virtual void OnSelection(IEnumerable<Option> options) {

    if (novelController.Novel.IsSkipping) {
      NovelProceedingGatekeeper.Instance.OnPress();
    }
    var panel = ralviRenTools.AddChild(novelController.gameObject, selectionPanelPrefab);
    panel.GetComponent<SelectionPanel>().CreateSelection(options);
  }

}
