/*
 * Shows stacked modal dialogs: ralviRenDialogBuilder collects title, body, buttons and close options,
 * and Build hands it to the ralviRenDialogManager singleton, which puts a dimmed, tap-catching
 * backdrop under ralviRenRoot and creates the dialog as its child. Backdrops sit on a stack, one per
 * open dialog, and closing always acts on the top one. When a dialog closes with its backdrop
 * kept, the next ShowDialog reuses that backdrop. During appear and disappear animations a clear
 * backdrop swallows input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ralviRen;

public class ralviRenTouchBlockScreen : MonoBehaviour {
    static readonly string PrefabPath = "TouchBlockScreen";

    public static Color ScreenColorDefault = new Color (0f, 0f, 0f, 0.7f);

    /// <summary>
    /// Zero size delta and anchored position make the rect match the anchors set in the prefab; the
    /// scale reset undoes scaling picked up when SetParent keeps world position.
    /// </summary>
    public static GameObject Create(GameObject rootObject, Color color) {
        var prefab = Resources.Load<GameObject> (PrefabPath);
        var obj = UnityEngine.Object.Instantiate (prefab) as GameObject;
        obj.transform.SetParent (rootObject.transform);
        obj.transform.localScale = Vector3.one;
        obj.GetComponent<RectTransform> ().sizeDelta = Vector2.zero;
        obj.GetComponent<RectTransform> ().anchoredPosition = Vector2.zero;
        obj.GetComponent<Image> ().color = color;

        return obj;
    }

    public Color ScreenColor
    {
        set {
            GetComponent<Image> ().color = value;
        }
    }

    public static GameObject Create(GameObject rootObject) {
        return Create (rootObject, ScreenColorDefault);
    }

    /// <summary>
    /// The manager attaches outside-tap closing to this event, and clears it when the backdrop is
    /// kept for the next dialog.
    /// </summary>
    public Button.ButtonClickedEvent OnClick
    {
        get { return GetComponent<Button> ().onClick; }
    }

    /// <summary>
    /// Fully transparent, so it draws nothing but still takes taps, blocking input while a
    /// transition runs.
    /// </summary>
    public static GameObject Block()
    {
        return Create (ralviRenRoot.Root, Color.clear);
    }
}

namespace ralviRen {

public class ralviRenDialog : MonoBehaviour {
    
    [SerializeField]
    private GameObject title;

    [SerializeField]
    private GameObject body;

    [SerializeField]
    private GameObject horizontalLayoutPrefab;

    private static string resourcePath = "DialogTemplate";
    public static string ResourcePath
    {
        set { resourcePath = value; }
    }

    public static ralviRenDialog Create(GameObject parentObject)
    {
        var obj = ralviRenTools.AddChild (parentObject, Resources.Load<GameObject> (resourcePath));
        return obj.GetComponent<ralviRenDialog> ();
    }

    /// <summary>
    /// Only with animation support installed: a clear cover blocks taps until the appear callback
    /// removes it.
    /// </summary>
    void Start()
    {
        if (ralviRenDialogManager.Instance.DialogAnimationSettingDefault != null) {
            var screen = ralviRenTouchBlockScreen.Create(ralviRenRoot.Root, Color.clear);
            ralviRenDialogManager.Instance.DialogAnimationSettingDefault.DialogAppearAction (this, () => {
                Destroy(screen);
            });
        }
    }

    /// <summary>
    /// Without animation support the object is destroyed and onDestroy runs at once; with it, both
    /// wait for the disappear callback under a clear cover. Destroy takes effect at frame end.
    /// </summary>
    public void HideAndDestroy(Action onDestroy)
    {
        if (ralviRenDialogManager.Instance.DialogAnimationSettingDefault != null) {
            var screen = ralviRenTouchBlockScreen.Create(ralviRenRoot.Root, Color.clear);
            ralviRenDialogManager.Instance.DialogAnimationSettingDefault.DialogDisappearAction (this, () => {
                Destroy(screen);
                Destroy(gameObject);
                onDestroy();
            });
        } else {
            Destroy(gameObject);
            onDestroy();
        }
    }

    /// <summary>
    /// A null or empty title removes the title object; horizontal style puts buttons in an added
    /// layout child instead of directly under the dialog.
    /// </summary>
    public void Build (ralviRenDialogBuilder builder) {
        if (string.IsNullOrEmpty(builder.Title)) {
            Destroy(title);
        } else {
            title.GetComponent<Text>().text = builder.Title;
        }

        body.GetComponent<Text> ().text = builder.Body;

        var containerObj = gameObject;

        if (builder.IsHorizontalButtonStyle) {
            containerObj = ralviRenTools.AddChild(gameObject, horizontalLayoutPrefab);
        }

        foreach (var button in builder.Buttons) {
            ralviRenDialogButton.Create(containerObj, button);
        }
    }
}

/// <summary>
/// Each callback gets the dialog and a completion action that must be called when the animation
/// ends, since unblocking and destruction wait on it.
/// </summary>
public class ralviRenDialogAnimationSupport {
    public Action<ralviRenDialog, Action> DialogAppearAction{get;set;}
    public Action<ralviRenDialog, Action> DialogDisappearAction{get;set;}
}

public class ralviRenButtonBuilder {
    public string Title;
    public Action OnClick;

    public ralviRenButtonBuilder(string title, Action onClick)
    {
        this.Title = title;
        this.OnClick = onClick;
    }
}

/// <summary>
/// Setters return the builder so calls chain; Build must come last, as it shows the dialog from the
/// values set so far.
/// </summary>
public class ralviRenDialogBuilder
{
    private string title;
    public string Title { get { return title; } }
    public ralviRenDialogBuilder SetTitle(string _title)
    {
        title = _title;
        return this;
    }
    
    private string body;
    public string Body { get { return body; } }
    public ralviRenDialogBuilder SetBody(string _body)
    {
        body = _body;
        return this;
    }

    private bool isHorizontalButtonStyle;
    public bool IsHorizontalButtonStyle { get { return isHorizontalButtonStyle; } }
    public ralviRenDialogBuilder SetHorizontalButtonStyle()
    {
        isHorizontalButtonStyle = true;
        return this;
    }

    private List<ralviRenButtonBuilder> buttons;
    public List<ralviRenButtonBuilder> Buttons { get { return buttons; } }

    public ralviRenDialogBuilder() {
        buttons = new List<ralviRenButtonBuilder>();
    }

    // 自動でダイアログ外タップで閉じるかどうか
    private bool closeWhenOutsideClicked;
    public bool CloseWhenOutsideClicked { get { return closeWhenOutsideClicked; } }
    public ralviRenDialogBuilder SetCloseWhenOutsideClicked() {
        closeWhenOutsideClicked = true;
        return this;
    }

    // 表示されたあとで編集、すでに存在しているコンポーネントの値の変更などを行うDelegate
    private Action<GameObject> onDialogStart;
    public Action<GameObject> OnDialogStart { get { return onDialogStart; } }
    public ralviRenDialogBuilder SetOnDialogStart(Action<GameObject> action)  {
        onDialogStart = action;
        return this;
    }

    // 暗幕を閉じるときもアニメーションで実装する場合 NOのとき、暗幕を消さずに別のダイアログを表示することができる。
    // それ以外のとき（YESのとき）は、暗幕が閉じる場合は、消えるまでダイアログのボタンをタップしても反応しない。
    private bool leaveBlockScreenOnDisappear;
    public bool LeaveBlockScreenOnDisappear { get { return leaveBlockScreenOnDisappear; } }
    public ralviRenDialogBuilder SetLeaveBlockScreenOnDisappear() {
        leaveBlockScreenOnDisappear = true;
        return this;
    }

    // ダイアログを閉じるときは、暗幕の削除も行う。そのため、ボタンタップ後にダイアログを表示する際は、 LeaveBlockScreenがfalseの時のみ
    // ダイアログの表示を行う。
    public ralviRenDialogBuilder AddButton(string title, Func<bool> onClick)
    {
        // True from onClick closes the dialog, false keeps it. The lambda reads
        // leaveBlockScreenOnDisappear at click time, so setting it after AddButton still applies.
        buttons.Add(new ralviRenButtonBuilder(title, () => {
            if (onClick()) {
                ralviRenDialogManager.Instance.CloseCurrentlyShowingDialog(leaveBlockScreenOnDisappear, () => {});
            }
        }));
        return this;
    }

    /// <summary>
    /// The keep-backdrop choice and the completion are per button; completion runs once the dialog
    /// is gone, where a follow-up dialog can be shown.
    /// </summary>
    public ralviRenDialogBuilder AddButton(string title, Func<bool> onClick, bool leaveBlockScreenOverride, Action onDisappear)
    {
        buttons.Add(new ralviRenButtonBuilder(title, () =>
            {
                if (onClick ()) {
                    ralviRenDialogManager.Instance.CloseCurrentlyShowingDialog (leaveBlockScreenOverride, onDisappear);
                }
            }));
        return this;
    }

    public ralviRenDialogBuilder AddCancelButton(string title) 
    {
        buttons.Add(new ralviRenButtonBuilder(title, () => {
            ralviRenDialogManager.Instance.CloseCurrentlyShowingDialog(leaveBlockScreenOnDisappear, () => {});
        }));
        return this;
    }

    public void Build()
    {
        ralviRenDialogManager.Instance.ShowDialog(this);
    }
}

public class ralviRenDialogButton : MonoBehaviour {
    public static string PrefabPath = "DialogButtonTemplate";

    public static ralviRenDialogButton Create(GameObject parentObject, ralviRenButtonBuilder builder)
    {
        var obj = ralviRenTools.AddChild(parentObject, Resources.Load<GameObject>(PrefabPath));
        obj.GetComponent<Button> ().onClick.AddListener (() => 
        {
            builder.OnClick();
        });
        obj.GetComponentInChildren<Text>().text = builder.Title;

        return obj.GetComponent<ralviRenDialogButton>();
    }
}

public class ralviRenDialogManager
{
    private static ralviRenDialogManager _instance;
    /// <summary>
    /// Top entry is the current backdrop; each dialog is a child of its backdrop, which is how
    /// closing finds it.
    /// </summary>
    private Stack<GameObject> blockScreenStack;
    /// <summary>
    /// Set when a dialog closes but its backdrop is kept, so the next ShowDialog reuses it.
    /// </summary>
    bool isLeavingBlockScreen = false;

    private ralviRenDialogManager() {
        blockScreenStack = new Stack<GameObject> ();
    }

    public static ralviRenDialogManager Instance
    {
        get 
        {
            if (_instance == null) 
            {
                _instance = new ralviRenDialogManager();
            }
            return _instance;
        }
    }

    public ralviRenDialogAnimationSupport DialogAnimationSettingDefault { get; set; }

    public void ShowDialog(ralviRenDialogBuilder builder)
    {
        // ブロック画面の表示
        if (blockScreenStack.Count == 0 || !isLeavingBlockScreen)
        {
            // E.g. a button closing with leaveBlockScreen true sets the flag, its completion calls
            // Build, and here the count is 1 with the flag set, so no new backdrop is pushed.
            blockScreenStack.Push (ralviRenTouchBlockScreen.Create (ralviRenRoot.Root));
        }

        // Cleared so only the first dialog after a kept backdrop reuses it.
        isLeavingBlockScreen = false;

        // ダイアログの生成
        var dialog = ralviRenDialog.Create(blockScreenStack.Peek());
        dialog.Build (builder);

        // 表示が終わったらダイアログに対して自由に編集を行えるようようにDelegateを呼ぶ
        if (builder.OnDialogStart != null) {
            builder.OnDialogStart(dialog.gameObject);
        }

        // ダイアログ以外がクリックされた時の処理
        if (builder.CloseWhenOutsideClicked) {
            UnityAction unityAction = () => { 
				CloseCurrentlyShowingDialog(builder.LeaveBlockScreenOnDisappear, () => {

				}); 
		};
            blockScreenStack.Peek().GetComponent<ralviRenTouchBlockScreen>().OnClick.AddListener(unityAction);
        }

    }

    public void CloseCurrentlyShowingDialog(bool leaveBlockScreen, Action completion)
    {
        // With an empty stack, Peek throws InvalidOperationException.
        var dialog = blockScreenStack.Peek().GetComponentInChildren<ralviRenDialog>();

        if (leaveBlockScreen)
        {
            isLeavingBlockScreen = true;
            // The backdrop outlives this dialog, so its old outside-tap handler would otherwise
            // also close the next dialog placed on it.
            blockScreenStack.Peek().GetComponent<ralviRenTouchBlockScreen>().OnClick.RemoveAllListeners();
            dialog.HideAndDestroy(completion);
        } 
        else 
        {
            dialog.HideAndDestroy (() =>
            {
                // Popped only after the disappear animation; completion runs after the pop, so a
                // dialog shown from it gets a new backdrop.
                MonoBehaviour.DestroyImmediate(blockScreenStack.Pop());
                completion();
            });
        }
    }
}
}
