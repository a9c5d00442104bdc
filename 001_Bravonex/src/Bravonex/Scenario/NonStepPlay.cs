/*
 * Runs a step procedure's contents one after another without waiting for step input. Each Update
 * fetches the play for the current index and updates it, continuing in the same frame until a play
 * is still running, Interrupt was called, or the index reaches Count. StepProcedure.GetPlay moves
 * the index when a play ends, and the callback added here clears the field so the next play is
 * fetched. Skip instead chains every remaining content into one continuation and then freezes the
 * object. HasEnded reads the shared Callback status, which is set once the procedure is completed
 * and fully indexed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Bravonex;
using Bravonex.Helper;

namespace Bravonex.Scenario {
    internal class NonStepPlay<Type> : ActionBehaviour, IStepPlayer where Type : class, IContent {
	protected IStepProcedure<Type> step;
	protected Callback callbacks;
	protected bool interrupted;
	protected ActionBehaviour play;
	protected bool proceeded;
	// freezeするとそれ以上の更新ができない
	private bool freezed;
	private bool isSkipping;

	// 再びUpdateを有効にするためにはunfreezeしか方法はない
	protected bool Freezed {
	    get { return freezed; }
	}

	void Freeze() {
	    freezed = true;
	}

	public NonStepPlay(IStepProcedure<Type> step) {
	    this.step = step;
	    callbacks = new Callback();
	    freezed = false;
	    interrupted = false;
	    isSkipping = false;
	    proceeded = false;
	}

	public bool HasEnded {
	    get { return callbacks.Status; }
	}

	protected void CheckIfAllContentsCalled() {
	    callbacks.Status = step.IsCompleted && step.Index >= step.Count;
	}

	// Updateを中断し、終了処理を呼ぶ
	public void Interrupt() {
	    if(isSkipping)
		throw new InvalidOperationException("Cannot interrupt the thread skipping.");
	    // The flag breaks only the current Update loop, and Update clears it again at its end.
	    interrupted = true;
	}

	protected virtual ActionBehaviour GetPlay() {
	    return step.GetPlay(true);
	}
	
	protected void AssignPlayAndSetCallback() {
	    play = GetPlay();
	    // Clearing the field lets the Update loop fetch the next content's play once this one
	    // ends.
	    if(play != null) play.AddCallBack(() => {
		    play = null;
	    });
	}

	// Scenario::Play->GetPlay(or GetSkip)->Update/Skip
	public void Update() {
	    if(Freezed) return;
	    if(proceeded) {
		proceeded = false;
		return;
	    }
	    while(step.Index < step.Count) {
		if(play == null) AssignPlayAndSetCallback();
		if(play != null) play.Update();
		// A play that finished inside its own Update has already nulled the field through its
		// callback, so the loop moves straight on to the next content.
		if((play != null && ! play.HasEnded) || interrupted) break;
	    }
	    CheckIfAllContentsCalled();
	    interrupted = false;
	}

	// Skip中に次のSkipPlayを生成できないのでやらない。
	public virtual void Skip() {
	    if(Freezed) return;
	    isSkipping = true;
	    // すべてのスレッドの終了
	    Action final = () => { callbacks.Call(); };
	    // スレッドの終了をスタックしていく
	    foreach(var _content in step.List.Skip(step.Index+1).Reverse()) {
		// Each closure captures its own content and the chain built so far. Building in reverse
		// makes the outermost closure handle the nearest content, so contents run in list order
		// and callbacks.Call comes last.
		var content = _content;
		var _func = final;
		final = () => {
		    // A content without a play passes straight on. One with a play is updated and skipped,
		    // and it continues the chain from its end callback.
		    var skip = content.OnAwake();
		    if(skip != null) {
			skip.Update();
			skip.Skip();
			skip.AddCallBack(_func);
		    } else _func.Call();
		};
	    }
	    // すべて終了したのち、終了処理を行う(loadexeのようなコンテンツか、引数のPlayがあれば)
	    if(play == null) play = GetPlay();
	    // Skip(step.Index+1) leaves out the current index because that content belongs to play,
	    // which starts the chain when it ends.
	    if(play == null) {
		final.Call();
	    } else {
		play.AddCallBack(final);
		play.Update();
		// Update can end the play and fire the callback that nulls the field, hence the second
		// check.
		if(play != null) play.Skip();
	    }
	    isSkipping = false;
	    // From here on, both Update and Skip return at once.
	    Freeze();
	}

	public void AddCallBack(Action action) {
	    callbacks.AddAction(action);
	}
    }
}
