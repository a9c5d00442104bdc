/*
 * Keeps a scenario step's ordered contents with a cursor index, a shared State and a LoadObserver
 * that receives the content id of each pushed Word item. GetPlay builds the play for the content
 * at the cursor and moves the cursor when that play ends. StepForwardIf and StepBackwardIf move
 * the cursor through contents without playing them. Each of these then asks the observer to load
 * contents ahead of or behind the new position. CreatePlay wraps the procedure in an
 * IterativeStepPlay and keeps that play's ToNext so ToNext can forward to it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Bravonex.Record;
using Bravonex.Helper;
using Bravonex.XML.Scenario;

namespace Bravonex.Scenario {
    public class StepProcedure<Type> : StepContentBase, ITextStepContent, IStepProcedure<Type> where Type : class, IContent {
	List<Type> list;
	LoadObserver<Type> observer;
	State state;
	bool isCompleted;
	int index;

	public StepProcedure(State state) {
	    list = new List<Type>();
	    observer = new LoadObserver<Type>(this);
	    this.state = state;
	    index = 0;
	    isCompleted = false;
	}

	// プレイヤーがプレイ終了後に読みこみを終えたか
	// 再生開始から消去まで
	public bool IsCompleted {
	    get { return isCompleted; }
	    set { isCompleted = value; }
	}

	public int Count {
	    get { return list.Count; }
	}

	public int Index {
	    get { return index; }
	    set { index = value; }
	}

	public State State {
	    get { return state; }
	    // The setter copies into the existing State object, so anyone holding the old reference
	    // sees the new values.
	    set { state.Copy(value); }
	}

	// Stepは渡さないとする
	public Type Item() {
	    return Item(index);
	}

	public Type Item(int index) {
	    // Out-of-range indexes return null, including Count, the position after all contents have
	    // played.
	    if(index < 0 || index >= list.Count) return null;
	    return list[index];
	}

	public IEnumerable<Type> List {
	    get { return list; }
	}

	public void Push(Type item) {
	    // Only Word items enter the observer, and their ids must arrive in ascending order for its
	    // binary search.
	    if(item is IContent<Word>) observer.PushWordId(item.ContentId);
	    list.Add(item);
	}

	// ITextStepContent
	public override bool Forward() {
	    return true;
	}

	// ITextStepContent
	public override bool Backward () {
	    return true;
	}

	/// <summary>
	/// With isPlaying true the forward range is loaded twice, first as not playing and then as
	/// playing.
	/// </summary>
	void NotifyForward(Type content, bool isPlaying, bool load) {
	    if(!load) return;
	    observer.Load(content.ContentId, true, false);
	    if(isPlaying) observer.Load(content.ContentId, true, true);
	}

	void NotifyBackward(Type content, bool load) {
	    if(!load) return;
	    observer.Load(content.ContentId, false, false);
	}

	// 現在参照しているコンテンツからActionBehaviour生成
	public ActionBehaviour GetPlay(bool nonStep) {
	    // 全て再生済み
	    Type item = Item(index);
	    if(item == null) return null;

	    // In step mode, loading runs only for a Word item or the content with id 0, and it happens
	    // before OnForward.
	    if(!nonStep) {
		// Stepを生成して呼ぶ
		item.OnStep(state);

		// ロード先送り
		NotifyForward(
		    item, true,
		    item is IContent<Word> || item.ContentId == 0);

		// 戻したのち再度送り->再生を区別
		item.OnForward();
	    }

	    // コンテンツからPlayを呼ぶ
	    // 各プレーヤーの初期化　Notify参照
	    ActionBehaviour play = item.OnAwake();

	    // indexインクリメントはとりあえず
	    Action increment = () => { ++index; };
	    // Without a play the cursor moves at once. Otherwise it moves only when the play's
	    // callbacks fire, so while the play runs the index still points at this content.
	    if(play != null) play.AddCallBack(increment);
	    else increment.Call();

	    return play;
	}

	// foward stepの生成
	// Checkoutがあってもあとで生成する
	public Type StepForwardIf(Func<Type, bool> condition) {
	    Type item = null;
	    try {
		// The walk stops at the first item failing the condition. An exception from the condition
		// or from OnForward is logged and also stops the walk, leaving the index on that item.
		while(index < list.Count && condition(item = list[index])) {
		    if(item.Step == null) item.OnStep(state);
		    item.OnForward();
		    ++index;
		}
	    } catch(Exception e) {
		Debug.LogException(e);
	    }
	    // Here item is list[index], the first item not passed, and the load range is taken from
	    // its id.
	    if(index < list.Count) NotifyForward(item, false, true);
	    return item;
	}

	public Type StepBackwardIf(Func<Type, bool> condition) {
	    Type item = null;
	    try {
		// Example from index 5 where items 4 and 3 pass and item 2 fails: 4 and 3 are rolled back
		// and the loop stops at 2. The increment then leaves the index at 3, and loading is based
		// on item 2.
		while((--index) >= 0 && condition(item = list[index])) {
		    if(item.Step == null) item.OnStep(state);
		    item.OnBackward();
		}
	    } catch(Exception e) {
		Debug.LogException(e);
	    }
	    ++index;
	    if(index >= 0) NotifyBackward(item, true);
	    return item;
	}

	/// <summary>
	/// Either branch leaves the cursor on the first item whose ContentId is at least contentId; for
	/// example, StepTo(6) from index 2 passes ids 2 to 5 and stops at 6. Comparing index with a
	/// content id treats ids as positions.
	/// </summary>
	public Type StepTo(int contentId) {
	    if(index > contentId)
		return StepBackwardIf(content => content.ContentId >= contentId);
	    else
		return StepForwardIf(content => content.ContentId < contentId);
	}

	// 再生
	private Action toNext;

	public IEnumerable<Type> BackwardList {
	    get { return list; }
	}

	public override Bravonex.Helper.ActionBehaviour CreatePlay() {
	    IterativeStepPlay<Type> play = new IterativeStepPlay<Type>(this);
	    // Only the most recently created play is kept for ToNext.
	    toNext = play.ToNext;
	    return play;
	}

	public void ToNext() {
	    toNext.Call();
	}

	//  Explicit interface member re-implementations
	bool ITextStepContent.ForwardWrapper() {
	    return base.ForwardWrapper();
	}

	bool ITextStepContent.BackwardWrapper() {
	    return base.BackwardWrapper();
	}
    }
}
