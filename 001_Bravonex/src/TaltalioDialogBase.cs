/*
 * Tweens the panel's alpha toward 1 when it appears and toward 0 when it dies, each with 0.5. Each
 * tween's finish runs the action the base class supplies.
 */
using UnityEngine;
using ralviRen;


public class TaltalioDialogBase : ModalPanelBase
{
    
    protected override void OnAwake(System.Action enableInteractAct)
    {
        var tween = TweenAlpha.Begin(gameObject, 0.5f, 1f);
        tween.OnFinish = enableInteractAct;
    }


    protected override void OnDying(System.Action destroyAct)
    {
        var tween = TweenAlpha.Begin(gameObject, 0.5f, 0f);
        tween.OnFinish = destroyAct;
    }
}
