/*
 * Drives the comment input panel that sits beside the shrunk novel view. On start it sizes the
 * list and the style view from the root and texture sizes, then adds a cell for each of
 * CommentController's current comments. A click on another player's cell asks for confirmation,
 * mutes that comment through the API and removes the cell. A successful send adds the sender's own
 * comment in myCommentColor, with its button disabled.
 */
using UnityEngine;
using ralviRen;
using System;
using UnityEngine.UI;
using System.Linq;
using LanmeTia.Json;
using LanmeTia.Networking;
using LanmeTia.Novel.GUI;

public class CommentInputPanelController : MonoBehaviour {

  [SerializeField]
  InputField commentInputField;

  [SerializeField]
  GameObject commentCellPrefab;

  [SerializeField]
  CommentStyleView commentStyleView;

  [SerializeField]
  RectTransform commentScrollView;

  [SerializeField]
  Color myCommentColor;

  // Use this for initialization
  void Start() {
    var novelTexSize = NovelTexture.Instance.GetComponent<RectTransform>().rect.size;
    // The width fills the screen beside the half-width novel view and the height is half the root.
    // Example: a 1920x1080 root and a texture 1280 wide give 1280x540.
    commentScrollView.sizeDelta = new Vector2(ralviRenRoot.Width - novelTexSize.x / 2f, ralviRenRoot.Height / 2f);
    commentStyleView.GetComponent<RectTransform>().sizeDelta = new Vector2(0, novelTexSize.y / 2f);
    commentInputField.transform.parent.GetComponent<LayoutElement>().minWidth = commentScrollView.rect.width;
    // Null when no word has been filtered yet, for example when comments are hidden or still
    // loading; the list then starts empty.
    if (CommentController.Instance.CurrentCommentArray == null)
      return;
    foreach (var v in CommentController.Instance.CurrentCommentArray) {
      // Each cell is named after the comment id as text, which ReportComment later matches
      // against.
      AddCommentCell(v.body, v.comment_id.ToString(), false);
    }
  }

  public void FixScrollViewWidth(float width) {
    commentScrollView.sizeDelta = new Vector2(width, ralviRenRoot.Height / 2f);
  }

  public void AddCommentCell(string text, string tag, bool isMine) {
    var cell = ralviRenTools.AddChild(commentScrollView.GetComponent<ScrollRect>().content.gameObject, commentCellPrefab);
    // The prefab may carry its Text and Button on the root or on a child, so both are looked up.
    if (cell.GetComponent<Text>() != null) {
      cell.GetComponent<Text>().text = text;
    } else {
      cell.GetComponentInChildren<Text>().text = text;
    }
    cell.name = tag;
    if (isMine) {
      cell.GetComponent<Button>().enabled = false;
      cell.GetComponent<Text>().color = myCommentColor;
      // Sibling index 1 places the sender's own comments directly after the first child of the
      // list.
      cell.transform.SetSiblingIndex(1);
    }
    else if (cell.GetComponent<Button>() != null) {
      cell.GetComponent<Button>().onClick.AddListener(() => ReportComment(tag));
    }
    else {
      cell.GetComponentInChildren<Button>().onClick.AddListener(() => ReportComment(tag));
    }
  }

  void ReportComment(string tag) {

    // Matches the cell tag, which is the comment id as text.
    Comment item = CommentController.Instance.CurrentCommentArray.FirstOrDefault(item_ => item_.comment_id.ToString() == tag);

    new ralviRenDialogBuilder()
      .SetTitle(LULocalization.Get("report_comment"))
      .SetBody(item.body)
      .AddButton(LULocalization.Get("OK"), () => {
        NovelAPI.MuteComment(item.comment_id,
                  s => {
                    new ralviRenDialogBuilder()
                      .SetBody(LULocalization.Get("report_comment_success"))
                      .AddCancelButton(LULocalization.Get("OK"))
                      .Build();

                    // Removes the cell, which AddCommentCell named after the comment id.
                    if (GameObject.Find(tag) != null)
                      Destroy(GameObject.Find(tag));
                  },
                e => {
                  new ralviRenDialogBuilder()
                    .SetBody(LULocalization.Get("dialog_networkerror_body"))
                    .AddCancelButton(LULocalization.Get("OK"))
                    .Build();
                });
        return true;
      })
      .AddCancelButton(LULocalization.Get("Cancel"))
      .SetHorizontalButtonStyle().Build();
  }

  /// <summary>
  /// コメント送信ボタンが押された時
  /// </summary>
  public void OnCommentSendButton() {

    // The blocker prevents repeated sends until either callback destroys it.
    var blockScreen = ralviRenTouchBlockScreen.Create(ralviRenRoot.Root, Color.clear);

    // Sends the current scenario and word id from the NovelManager singleton, together with the
    // text and the selected style serialized to a string.
    NovelAPI.SendComment(Singleton<NovelManager>.Instance.ScenarioId,
                        Singleton<NovelManager>.Instance.WordId,
                        commentInputField.text,
                        commentStyleView.Translation().TranslateToString(),
                        s => {
                          Destroy(blockScreen);
                          // The cell reads the field before it is cleared; it has no comment id, so it
                          // cannot be reported.
                          AddCommentCell(commentInputField.text, null, true);
                          commentInputField.text = String.Empty;
                        },
      e => {
        Destroy(blockScreen);
        new ralviRenDialogBuilder()
          .SetTitle("ネットワークエラー")
          .SetBody("コメントの送信に失敗しました。\r\n通信状態をご確認ください。")
          .AddCancelButton("OK")
          .Build();

        Debug.Log(e);
      });
  }
}
