/*
 * Shows viewer comments line by line for the running scenario, and shrinks the novel view into a
 * corner while the comment input panel is open. On start it spawns the comment panel and sets its
 * visibility from the comment-enable setting. It then waits for the novel manager and subscribes
 * to word and scenario events. Each scenario start fetches that scenario's comments, and each word
 * start filters them by word id for the panel and for readers through Instance. ShowCommentWindow
 * records the texture geometry and runs Sizing to shrink the view. A tap runs Sizing back, which
 * resumes the gatekeeper and removes the input panel.
 */
using System.Linq;
using LanmeTia.Json;
using ralviRen;
using UnityEngine;
using System.Collections;
using System;
using LanmeTia.Novel.GUI;
using NovelData;

public class CommentController : MonoBehaviour, IConfigObserver {

  [SerializeField]
  RectTransform sizingRoot;

  [SerializeField]
  GameObject commentInputPanelPrefab;

  [SerializeField]
  GameObject panelPrefab;

  [SerializeField]
  private NovelUI.BaseNovelController novelController;

  GameObject touchBlock;

  GameObject inputPanel;

  private Vector3 initialTextureScale;

  private Vector3 novelTextureOffset;

  private float novelTextureWidth;

  GameObject panelObject;

  /// <summary>
  /// The comments for the current word, replaced on each filtered word start; null until the first
  /// one.
  /// </summary>
  Comment[] currentCommentArray;

  /// <summary>
  /// Every comment of the current scenario, filled by the GetComment callback; null until a
  /// response arrives.
  /// </summary>
  Comment[] commentArray;

  /// <summary>
  /// Set in Awake to the latest instance; CommentInputPanelController reads CurrentCommentArray
  /// through it.
  /// </summary>
  private static CommentController _instance = null;
  public static CommentController Instance {
    get {
      return _instance;
    }
  }
  void Awake() {
    _instance = this;
  }

  IEnumerator Start() {
    ConfigCenter.Instance.AddObserver(this);
    panelObject = ralviRenTools.AddChild(novelController.gameObject, panelPrefab);
    panelObject.GetComponent<RectTransform>().anchoredPosition = panelPrefab.GetComponent<RectTransform>().anchoredPosition;
    panelObject.GetComponent<RectTransform>().sizeDelta = panelPrefab.GetComponent<RectTransform>().sizeDelta;
    panelObject.SetActive(ConfigCenter.Instance.GetBoolField(ConfigCenter.CommentEnable));

    while (novelController.Novel == null) {
      yield return null;
    }

    novelController.Novel.OnWordStart += OnWordStart;
    novelController.Novel.OnScenarioStart += OnScenarioStart;

    // Called once by hand because the scenario may have started before the subscription above.
    OnScenarioStart(novelController.Novel.ScenarioId, novelController.Novel.Label);
  }

  void OnDestroy() {
    ConfigCenter.Instance.RemoveObserver(this);
    if (novelController != null && novelController.Novel != null) {
      novelController.Novel.OnWordStart -= OnWordStart;
      novelController.Novel.OnScenarioStart -= OnScenarioStart;
    }
  }

  public Comment[] CurrentCommentArray {
    get { return currentCommentArray; }
  }

  void OnWordStart(int wordId, string text) {
    // While hidden or before comments arrive, nothing is filtered and currentCommentArray keeps
    // its last value.
    if (panelObject == null || !panelObject.activeInHierarchy || commentArray == null) {
      return;
    }

    // Example: with comments on words 3, 5 and 5 and wordId 5, the panel gets the two word-5
    // comments in their original order.
    currentCommentArray = commentArray.Where(com => com.word_id == wordId).ToArray();

    panelObject.GetComponent<CommentPanel>().SetWaitingComments(currentCommentArray);
  }

  void OnScenarioStart(string scriptId, string label) {
    // Uses the manager's current ScenarioId, not the scriptId argument; the error callback does
    // nothing, so commentArray keeps its previous value.
    LanmeTia.Networking.NovelAPI.GetComment(novelController.Novel.ScenarioId, true, s => commentArray = s.comment, e => { });
  }

  public void OnFloatValueChange(string field, float value) {
  }

  public void OnBoolValueChange(string field, bool value) {
    if (field != ConfigCenter.CommentEnable) return;

    panelObject.SetActive(value);

    if (!value) {
      panelObject.GetComponent<CommentPanel>().Clean();
    }
    else {
      // On re-enabling, the panel refills for the word already shown instead of waiting for the
      // next word.
      OnWordStart(novelController.Novel.WordId, String.Empty);
    }
  }

  public void OnStringValueChange(string field, string value) {
  }

  #region Comment Window show/hide

  public void ShowCommentWindow() {
    var novelTexture = NovelTexture.Instance.GetComponent<RectTransform>();
    // Ratio of the novel texture's world scale to the sizing root's. Sizing scales the root toward
    // 0.5 divided by this ratio; for example, a ratio of 1 ends at 0.5.
    initialTextureScale = new Vector3(novelTexture.lossyScale.x / sizingRoot.lossyScale.x,
                                             novelTexture.lossyScale.y / sizingRoot.lossyScale.y, 1);

    var position = novelTexture.position;
    // The texture position in the root's local space; its x times the current scale shifts the
    // root so that the texture lands at the target x.
    novelTextureOffset = sizingRoot.InverseTransformPoint(position.x, position.y, position.z);
    novelTextureWidth = novelTexture.rect.width;

    // A transparent blocker over the whole screen stops input during the animation;
    // OnSizingFinished destroys it at either end.
    touchBlock = ralviRenTouchBlockScreen.Create(ralviRenRoot.Root, Color.clear);
    inputPanel = ralviRenTools.AddChild(ralviRenRoot.Root, commentInputPanelPrefab);
    inputPanel.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

    StartCoroutine(Sizing(true));

  }

  /// <summary>
  /// Steps rate by 0.1 per frame, from 0 up to 1 when shrinking or from 1 down to 0 when restoring,
  /// so each direction takes about ten frames. Scale moves linearly from 1 to 0.5/ratio, and the
  /// target offset is multiplied by rate. For example, with a ratio of 1 and rate 0.5, the scale is
  /// 0.75. After the loop the exact end values are set, because sums of 0.1 need not land exactly
  /// on 0 or 1.
  /// </summary>
  IEnumerator Sizing(bool isScalingDown) {

    float rate = isScalingDown ? 0 : 1;

    while (isScalingDown && rate < 1f || (!isScalingDown && rate > 0f)) {

      rate += isScalingDown ? 0.1f : -0.1f;

      var localScale = sizingRoot.localScale;
      localScale.x = rate * (0.5f - initialTextureScale.x) / initialTextureScale.x + 1;
      localScale.y = rate * (0.5f - initialTextureScale.y) / initialTextureScale.y + 1;

      sizingRoot.localScale = localScale;
      sizingRoot.anchoredPosition = new Vector2((-ralviRenRoot.Width / 2f + novelTextureWidth / 4f - novelTextureOffset.x * localScale.x) * rate,
        (ralviRenRoot.Height / 4f) * rate);

      yield return null;
    }

    sizingRoot.localScale = isScalingDown ? new Vector3(0.5f / initialTextureScale.x, 0.5f / initialTextureScale.y, 1) : Vector3.one;
    sizingRoot.anchoredPosition = isScalingDown ? new Vector2(-ralviRenRoot.Width / 2f + novelTextureWidth / 4f - novelTextureOffset.x * sizingRoot.localScale.x,
                                                   ralviRenRoot.Height / 4f) : Vector2.zero;

    OnSizingFinished(isScalingDown);

  }

  void OnSizingFinished(bool isScalingDown) {

    if (isScalingDown) {
      var screen = ralviRenTouchBlockScreen.Create(sizingRoot.gameObject, Color.clear);
      screen.GetComponent<RectTransform>().sizeDelta = new Vector2(0, (initialTextureScale.y - 1) * NovelTexture.Instance.GetComponent<RectTransform>().rect.height);
      // A tap on the shrunk view removes this blocker, so it fires only once, and starts the
      // restore animation.
      screen.GetComponent<ralviRenTouchBlockScreen>().OnClick.AddListener(() => {
        Destroy(screen);
        StartCoroutine(Sizing(false));
      });
    }
    else {
      // The restore ends the comment session: the gatekeeper resumes and the input panel is
      // destroyed.
      NovelProceedingGatekeeper.Instance.Resume();
      Destroy(inputPanel);
    }

    Destroy(touchBlock);

  }

  #endregion

}
