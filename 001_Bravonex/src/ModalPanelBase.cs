/*
 * Blocks all input from Awake until OnAwake reports readiness, and closes through OnDying; OnClose
 * runs on any destruction, not only via Close.
 */
using System;
using UnityEngine;

public class ModalPanelBase : MonoBehaviour
{
    public Action OnClose { get; set; }

    protected virtual void OnAwake(Action enableInteractAct) {
        enableInteractAct ();
    }

    protected virtual void OnDying(Action destroyAct) {
        destroyAct ();
    }

    public void Close()
    {
        OnDying (() =>
        {
            Destroy(gameObject);
        });
    }

	public void Close(Action onFinished)
	{
		OnDying (() =>
		{
			// onFinished runs before the destroy request.
			onFinished();
			Destroy(gameObject);
		});
	}

    void OnDestroy()
    {
        if (OnClose != null) {
            OnClose ();
        }
    }

	void Awake() {
		var block = ralviRenTouchBlockScreen.Block ();

		OnAwake (() => 
        {
			Destroy(block);
		});
	}
}
