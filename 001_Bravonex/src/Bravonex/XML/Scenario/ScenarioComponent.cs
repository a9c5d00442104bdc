/*
 * Builds scenario components from XML elements: sound playback and stopping, scene transitions,
 * waits, variable evaluation, events, jumps to other scripts, layers and autosave. Each component
 * reads its attributes once in its constructor, and CreateStep then yields a StepContent bound to
 * one State. A StepContent's Forward applies the step to the recorded State (sounds, layer set,
 * local values) and keeps a cloned snapshot so that Backward can undo it. CreatePlay drives the
 * live NovelManager objects and returns an ActionBehaviour or null. Durations are written in
 * milliseconds and converted to seconds in Forward, so Forward has to run before CreatePlay or
 * CreatePlay sees zero durations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Bravonex.XML.Scenario;
using Bravonex.XML.Transition;
using Bravonex.Scenario;
using Bravonex.Record;
using Bravonex.Helper;
using Bravonex.Asset;
using Bravonex.Class;
using Bravonex.Lib.Asset;
using Bravonex.Lib.Xkomachi;
using UnityEngine;
using LitJson;

namespace Bravonex.XML.Scenario {
    /// <summary>
    /// 音のコンポーネントベースクラス
    /// </summary>
    public abstract class SoundBase : XComponentBase, XAssetContent, XContent, XWordComponent, XComponent {

        /// <summary>
        /// サウンドの種類
        /// </summary>
        protected BravonexSoundPlayer.Type type;

        /// <summary>
        /// サウンドのの名前
        /// </summary>
        protected string name;

        /// <summary>
        /// ソース
        /// </summary>
        protected string src;

        /// <summary>
        /// ボリューム
        /// </summary>
        protected Evaluate<float> volume;

        /// <summary>
        /// デュレーション
        /// </summary>
        protected Evaluate<float> duration;

        /// <summary>
        /// ループの回数
        /// </summary>
        protected Evaluate<int> count;

        /// <summary>
        /// ループ再生の開始地点
        /// </summary>
        protected float loopStart;

        /// <summary>
        /// ループ再生の終了地点
        /// </summary>
        protected float loopEnd;

        /// <summary>
        /// 音源のアセットを生成する工場
        /// </summary>
        protected AssetFactory<AudioClip> factory;

        /// <summary>
        /// Subclasses supply the concrete StepContent here, and CreateStep only forwards to it.
        /// </summary>
        protected abstract IStepContent MyCreateStep(State state);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="e">XMLの要素</param>
        /// <param name="manager">ノベルマネージャ</param>
        /// <param name="table">定数テーブル</param>
        public SoundBase(XElement e, NovelManager manager, ConstantValueTable table)
            : base(e, manager, table) {
            // src may be null. In that case no factory is made, Reserve and Load skip asset work,
            // and StepContent.Forward skips the source-change check.
            src = e.AttributeString("src");
            // A missing volume defaults to 1 (full volume) and a missing duration to 0, which is
            // an immediate change. Duration is read in milliseconds.
            volume = new EvaluateFloat(e.AttributeString("volume"), 1f);
            duration = new EvaluateFloat(e.AttributeString("duration"), 0f);

            if (src != null) {
                // The factory is made once per component and shared by every StepContent created
                // from it, so the download in Reserve and the creation in Load happen per element,
                // not per step.
                factory = BravonexAssetCache.Instance.CreateFactoryByStorategy<AudioClip>(CreateAudio.New(manager.RemoteRoot, src));
            }
        }

        /// <summary>
        /// ステップ内容のインスタンスを生成する。
        /// </summary>
        /// <param name="state">状態</param>
        /// <returns>ステップ内容</returns>
        public override IStepContent CreateStep(State state) {
            return MyCreateStep(state);
        }

        /// <summary>
        /// コンテントのインスタンスを生成する
        /// </summary>
        /// <returns>コンテント</returns>
        public virtual IContent CreateContent() {
            return new ContentBase<SoundBase>(this);
        }

        /// <summary>
        /// アセットの予約をする。
        /// </summary>
        /// <param name="nest">入れ子の深さ</param>
        public void Reserve(int nest) {
            // Reserve only starts the download; the clip is created later in Load.
            if (factory != null) {
                factory.Download();
            }
        }

        public override void Load(bool isForward, bool isPlaying) {
            // The clip is created only when isPlaying is false. When isPlaying is true, Load
            // leaves the factory untouched.
            if (!isPlaying && factory != null) {
                factory.Create();
            }
        }

        /// <summary>
        /// The explicit interface members only forward to the base class's NotifyMe, ContentId and
        /// CreateWordStep, so the type satisfies XContent and XWordComponent without adding
        /// behavior.
        /// </summary>
        void XContent.NotifyMe() {
            NotifyMe();
        }

        int XContent.ContentId {
            get { return ContentId; }
            set { ContentId = value; }
        }

        ITextStepContent XWordComponent.CreateWordStep(State state) {
            return CreateWordStep(state);
        }

        /// <summary>
        /// 音のステップ内容
        /// </summary>
        public abstract class StepContent : StepContentBase, ITextStepContent {

            /// <summary>
            /// 音
            /// </summary>
            SoundBase soundBase;
            
            /// <summary>
            /// 状態
            /// </summary>
            State state;

            /// <summary>
            /// ボリューム
            /// </summary>
            float volume;

            /// <summary>
            /// デュレーション
            /// </summary>
            float duration;

            /// <summary>
            /// ループの回数
            /// </summary>
            int count;

            /// <summary>
            /// スタックしていた音の一時保存ストレージ
            /// </summary>
            Record.Sound prevSound;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="sound">基に成る音</param>
            /// <param name="state">状態</param>
            public StepContent(SoundBase sound, State state) {
                // No values are evaluated here. volume, duration and count stay at 0 until Forward
                // runs.
                this.soundBase = sound;
                this.state = state;
            }
            /// <summary>
            /// ステップを進める。
            /// </summary>
            /// <returns>成功したか</returns>
            public override bool Forward() {
                // Values are evaluated at Forward time rather than at construction, so each
                // forward pass reads the current expression results. Duration is converted from
                // milliseconds to seconds, e.g. 1500 becomes 1.5.
                volume = soundBase.volume.Eval();
                duration = soundBase.duration.Eval() * 0.001f;
                count = soundBase.count.Eval();
                // Sounds are matched by name. The existing record is cloned so that later changes
                // to the live record in state.Sounds do not alter the snapshot that Backward
                // restores.
                prevSound = state.Sounds.FirstOrDefault(s => s.Name == soundBase.name);
                if (prevSound != null) {
                    prevSound = prevSound.Clone();
                }
                else {
                    prevSound = null;
                }

                if (prevSound == null) {
                    // Only a looping sound (negative count) gets a new record in state.Sounds. A
                    // sound with count 0 or more and no earlier record leaves state.Sounds
                    // unchanged.
                    if (count < 0) {
                        var s = new Record.Sound(soundBase.name, soundBase.src, soundBase.type, volume, soundBase.loopStart, soundBase.loopEnd);
                        state.Sounds.Add(s);
                    }
                }
                else {
                    // When the name already exists, a non-null src must match the recorded one,
                    // and a null src keeps the existing source. For example, playing name "a" from
                    // "x.ogg" and later name "a" from "y.ogg" throws here.
                    if (soundBase.src != null && prevSound.Src != soundBase.src) {
                        throw new Exception("Changing of sound source from:" +
                            prevSound.Src + " to:" + soundBase.src + " is forbidden."
                        );
                    }
                    
                    // Only Volume is updated on the existing record; its source, type and loop
                    // points stay as they were.
                    state.Sounds.First(s => s.Name == soundBase.name).Volume = volume;
                }

                return true;
            }

            /// <summary>
            /// ステップを戻す。
            /// </summary>
            /// <returns>成功したか</returns>
            public override bool Backward() {
                // Every record with this name is removed, then a fresh clone of the snapshot is
                // put back. The stored snapshot therefore stays untouched and repeated
                // Forward/Backward cycles restore the same values. If no record existed before
                // Forward, the name simply disappears.
                state.Sounds.RemoveAll(s => s.Name == soundBase.name);
                if (prevSound != null) {
                    state.Sounds.Add(prevSound.Clone());
                }

                return true;
            }

            /// <summary>
            /// 演出のインスタンスを生成する。
            /// </summary>
            /// <returns>演出</returns>
            public override ActionBehaviour CreatePlay() {
                // サウンドプレーヤーを取得する。
                var player = soundBase.manager.SoundPlayer;
                // The live player is searched by name, independent of the recorded state.
                var sound = player.FindSound(soundBase.name);

                if (sound == null) {
                    // A new sound is created through the subclass's Main only when none exists or
                    // the existing one is dead. Otherwise the sound already in the player is
                    // reused and only retuned.
                    sound = Main(player, soundBase.factory);
                }
                else if (sound.IsDead) {
                    // A dead sound is sped to its end, and a new one with the same name is created
                    // in its place.
                    sound.AccelerateDeath();
                    sound = Main(player, soundBase.factory);
                }

                // ループの値は無条件にセットする。
                sound.SetCount(count);

                // 状態をセットする。
                sound.ChangeVolume(volume, duration);

                // No ActionBehaviour is returned; the volume change is handed to the sound itself
                // with the fade time from Forward.
                return null;
            }

            /// <summary>
            /// ソース情報から該当する音をプレーヤーに追加する。
            /// </summary>
            /// <param name="player">プレーヤー</param>
            /// <param name="factory">ファクトリー</param>
            /// <returns>音</returns>
            protected abstract BravonexSound Main(BravonexSoundPlayer player, AssetFactory<AudioClip> factory);

            bool ITextStepContent.ForwardWrapper() {
                return ForwardWrapper();
            }

            bool ITextStepContent.BackwardWrapper() {
                return BackwardWrapper();
            }
        }
    }

    /// <summary>
    /// 音を止めるコンポーネント
    /// </summary>
    public class SoundStop : XComponentBase, XAssetContent, XContent, XWordComponent, XComponent {

        /// <summary>
        /// 音の名前
        /// </summary>
        string name;

        /// <summary>
        /// デュレーション
        /// </summary>
        Evaluate<float> duration;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="e">XMLの要素</param>
        /// <param name="manager">ノベルマネージャ</param>
        /// <param name="table">定数テーブル</param>
        /// <param name="type">サウンドの種類</param>
        public SoundStop(XElement e, NovelManager manager, ConstantValueTable table, BravonexSoundPlayer.Type type)
            : base(e, manager, table) {
            switch (type) {
                case BravonexSoundPlayer.Type.sound:
                    // For plain sounds the name attribute is required, and for BGM it defaults to
                    // "__bgm__". Any other type leaves name null.
                    name = e.AttributeNNStrictString("name");
                    break;
                case BravonexSoundPlayer.Type.bgm:
                    name = e.AttributeStrictString("name", "__bgm__");
                    break;
            }
            // A missing duration means a stop with no fade time (0 ms).
            duration = new EvaluateFloat(e.AttributeString("duration"), 0f);
        }

        /// <summary>
        /// コンテントのインスタンスを生成する。
        /// </summary>
        /// <returns>コンテント</returns>
        public IContent CreateContent() {
            return new ContentBase<SoundStop>(this);
        }

        /// <summary>
        /// ステップ内容のインスタンスを生成する。
        /// </summary>
        /// <param name="state">状態</param>
        /// <returns>演出</returns>
        public override IStepContent CreateStep(State state) {
            return new StepContent(this, state);
        }

        /// <summary>
        /// アセットの予約をする。
        /// </summary>
        /// <param name="nest">入れ子の深さ</param>
        public void Reserve(int nest) {
        }

        public override bool CullReserve() {
            return true;
        }

        void XContent.NotifyMe() {
            NotifyMe();
        }

        int XContent.ContentId {
            get { return ContentId; }
            set { ContentId = value; }
        }

        ITextStepContent XWordComponent.CreateWordStep(State state) {
            return CreateWordStep(state);
        }

        /// <summary>
        /// 音を止めるコンポーネントのステップ内容
        /// </summary>
        public class StepContent : StepContentBase, ITextStepContent {

            /// <summary>
            /// 音
            /// </summary>
            SoundStop sound;

            /// <summary>
            /// 状態
            /// </summary>
            State state;

            /// <summary>
            /// デュレーション
            /// </summary>
            float duration;

            /// <summary>
            /// スタックしていた音の一時保存ストレージ
            /// </summary>
            Record.Sound prevSound;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="sound">基に成る音</param>
            /// <param name="state">状態</param>
            public StepContent(SoundStop sound, State state) {
                this.sound = sound;
                this.state = state;
            }
            /// <summary>
            /// ステップを進める。
            /// </summary>
            /// <returns>成功したか</returns>
            public override bool Forward() {
                // Milliseconds are converted to seconds, e.g. 500 becomes 0.5. CreatePlay uses
                // this value as the stop fade time.
                duration = sound.duration.Eval() * 0.001f;
                // The record is cloned before removal so that Backward can add it back. If no
                // record with this name exists, prevSound is null and Backward does nothing.
                prevSound = state.Sounds.FirstOrDefault(s => s.Name == sound.name);
                if (prevSound != null) {
                    prevSound = prevSound.Clone();
                }

                // RemoveAll drops every record with the name, while the snapshot holds only the
                // first one that FirstOrDefault found.
                state.Sounds.RemoveAll(s => s.Name == sound.name);
                return true;
            }

            /// <summary>
            /// ステップを戻す。
            /// </summary>
            /// <returns>成功したか</returns>
            public override bool Backward() {
                if (prevSound != null) {
                    // Adding a clone keeps prevSound intact, so it can be reused for another
                    // Backward after a later Forward.
                    state.Sounds.Add(prevSound.Clone());
                }

                return true;
            }

            /// <summary>
            /// 演出のインスタンスを生成する。
            /// </summary>
            /// <returns>演出</returns>
            public override ActionBehaviour CreatePlay() {
                // Stops the live sound by name, using the fade duration computed in Forward. No
                // ActionBehaviour is returned.
                sound.manager.SoundPlayer.Stop(sound.name, duration);
                return null;
            }

            bool ITextStepContent.ForwardWrapper() {
                return ForwardWrapper();
            }

            bool ITextStepContent.BackwardWrapper() {
                return BackwardWrapper();
            }
        }
    }

    /// <summary>
    /// 場面転換のコンポーネント
    /// </summary>
    public class Transition : XComponentBase, XAssetContent, XContent, XWordComponent, XComponent {

        /// <summary>
        /// 見せるレイヤーセットの名前
        /// </summary>
        string target;

        /// <summary>
        /// 演出の時間
        /// </summary>
        Evaluate<int> duration;

        /// <summary>
        /// 場面転換効果
        /// </summary>
        TransitionInterface transition;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="e">XMLの要素</param>
        /// <param name="manager">ノベルマネージャ</param>
        /// <param name="table">定数テーブル</param>
        public Transition(XElement e, NovelManager manager, ConstantValueTable table)
            : base(e, manager, table) {
            // target names the layer set to be shown and is required.
            target = e.AttributeNNStrictString("target");
            // The duration here is an integer in milliseconds, defaulting to 0.
            duration = new EvaluateInt(e.AttributeString("duration"), 0);
            // SingleOrDefault yields null when the element has no transition children and throws
            // when it has more than one. Exactly one child is therefore a precondition for
            // Reserve, Load and CreatePlay, which use the effect directly.
            var transitions = TransitinoFactory.CreateTransitions(e.Elements(), manager);
            transition = transitions.SingleOrDefault();
        }

        /// <summary>
        /// コンテントのインスタンスを生成する。
        /// </summary>
        /// <returns>コンテント</returns>
        public IContent CreateContent() {
            return new ContentBase<Transition>(this);
        }

        /// <summary>
        /// ステップ内容のインスタンスを生成する。
        /// </summary>
        /// <param name="state">状態</param>
        /// <returns>演出</returns>
        public override IStepContent CreateStep(State state) {
            return new StepContent(this, state);
        }

        /// <summary>
        /// アセットの予約をする。
        /// </summary>
        /// <param name="nest">入れ子の深さ</param>
        public void Reserve(int nest) {
            // Forwards to the transition effect's own reservation.
            transition.Reserve();
        }

        public override void Load(bool isForward, bool isPlaying) {
            // Unlike SoundBase, the transition effect is loaded only when isPlaying is true.
            if (isPlaying) {
                transition.Load();
            }
        }

        void XContent.NotifyMe() {
            NotifyMe();
        }

        int XContent.ContentId {
            get { return ContentId; }
            set { ContentId = value; }
        }

        ITextStepContent XWordComponent.CreateWordStep(State state) {
            return CreateWordStep(state);
        }

        /// <summary>
        /// 場面転換のコンポーネントのステップ内容
        /// </summary>
        public class StepContent : StepContentBase, ITextStepContent {

            /// <summary>
            /// 場面転換
            /// </summary>
            Transition transition;

            /// <summary>
            /// 状態
            /// </summary>
            State state;

            /// <summary>
            /// デュレーション
            /// </summary>
            float duration;

            /// <summary>
            /// アクティブだったレイヤー
            /// </summary>
            Record.Layer prevLayer;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="transition">基になる場面転換</param>
            /// <param name="state">状態</param>
            public StepContent(Transition transition, State state) {
                this.transition = transition;
                this.state = state;
            }

            /// <summary>
            /// ステップを進める。
            /// </summary>
            /// <returns>成功したか</returns>
            public override bool Forward() {
                // Milliseconds are converted to seconds, e.g. 800 becomes 0.8.
                duration = transition.duration.Eval() * 0.001f;
                // The layer currently in the main slot is looked up with Find(null) and cloned.
                // The clone keeps Utility.MainLayerName as its name, so Backward can return it to
                // the main slot unchanged.
                prevLayer = state.MainSet.Find(null);
                if (prevLayer != null) {
                    prevLayer = prevLayer.Clone();
                    prevLayer.Name = Utility.MainLayerName;
                }
                // The old main layer is removed first, and only then is the target renamed to
                // Utility.MainLayerName. The target thus takes over the main name instead of
                // sitting beside the old main layer under it.
                state.MainSet.Remove(null);
                // A layer named target must already exist in state.MainSet, such as one added by a
                // Layer component's Forward.
                state.MainSet.Find(transition.target).Name = Utility.MainLayerName;
                return true;
            }

            /// <summary>
            /// ステップを戻す。
            /// </summary>
            /// <returns>成功したか</returns>
            public override bool Backward() {
                // Undoes Forward in reverse order: the layer now in the main slot gets its target
                // name back, then a clone of the saved old main layer is added. Forward must have
                // run and found a main layer, because prevLayer is used directly here.
                state.MainSet.Find(null).Name = transition.target;
                state.MainSet.Add(prevLayer.Clone());
                return true;
            }

            /// <summary>
            /// 演出のインスタンスを生成する。
            /// </summary>
            /// <returns>演出</returns>
            public override ActionBehaviour CreatePlay() {
                // CreatePlay works on the live object set, not on the recorded State.
                var layerSet = transition.manager.ObjectSet;
                var target = layerSet.FindLayer(transition.target);

                if (target == null) {
                    // A missing live layer is an error here, whereas Layer.CreatePlay creates
                    // missing layers.
                    throw new Exception("No layer set was found: " + transition.target);
                }

                var main = layerSet.MainLayer();

                // 場面転換の処理
                var counter = new SyncedCounter(transition.transition.Start(main, target));
                // Inside the Sync scope, each image of the main layer that still has a playing
                // transition registers a callback slot through s.Add(). This ties the counter to
                // those transitions as well as to the one just started.
                using (var s = counter.Sync()) {
                    foreach (var tr in main.AllImages().Select(im => im.PlayingTransition).Where(tr => tr != null)) {
                        tr.AddCallBack(s.Add());
                    }
                }
                // The duration was set by Forward and is already in seconds.
                counter.Duration = duration;

                // トランザクションの前扱いだが、メソッド間の問題ですでに開始されているので、
                // ロックする。
                counter.AddCallFront(() => {
                    transition.manager.MainThread.LockBacklog();
                });

                // The unlock is attached at the back of the counter, pairing it with the lock
                // attached at the front.
                counter.AddCallBack(() => {
                    transition.manager.MainThread.UnlockBacklog();
                });
                // The counter is returned as this step's ActionBehaviour.
                return counter;
            }

            bool ITextStepContent.ForwardWrapper() {
                return ForwardWrapper();
            }

            bool ITextStepContent.BackwardWrapper() {
                return BackwardWrapper();
            }
        }
    }

    /// <summary>
    /// ウェイトのコンポーネント
    /// </summary>
    public class Wait : XContentBase, XAssetContent, XContent, XWordComponent, XComponent {

        /// <summary>
        /// 演出の時間
        /// </summary>
        Evaluate<float> duration;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="e">XMLの要素</param>
        /// <param name="manager">ノベルマネージャ</param>
        /// <param name="table">定数テーブル</param>
        public Wait(XElement e, NovelManager manager, ConstantValueTable table)
            : base(e, manager, table) {
            // The duration is in milliseconds and defaults to 0.
            duration = new EvaluateFloat(e.AttributeString("duration"), 0f);
        }

        /// <summary>
        /// コンテントのインスタンスを生成する。
        /// </summary>
        /// <returns>コンテント</returns>
        public IContent CreateContent() {
            return new ContentBase<Wait>(this);
        }

        /// <summary>
        /// ステップ内容のインスタンスを生成する。
        /// </summary>
        /// <param name="state">状態</param>
        /// <returns>演出</returns>
        public IStepContent CreateStep(State state) {
            // Wait ignores state; its step keeps only the evaluated duration.
            return new StepContent(this);
        }

        /// <summary>
        /// The word step is the same object that CreateStep returns.
        /// </summary>
        public ITextStepContent CreateWordStep(State state) {
            return CreateStep(state);
        }

        /// <summary>
        /// アセットの予約をする。
        /// </summary>
        /// <param name="nest">入れ子の深さ</param>
        public void Reserve(int nest) {
        }

        public override bool CullReserve() {
            return true;
        }

        void XContent.NotifyMe() {
            NotifyMe();
        }

        int XContent.ContentId {
            get { return ContentId; }
            set { ContentId = value; }
        }

        /// <summary>
        /// ウェイトのコンポーネントのステップ内容
        /// </summary>
        public class StepContent : StepContentBase, ITextStepContent {

            /// <summary>
            /// ウェイト
            /// </summary>
            Wait wait;

            /// <summary>
            /// デュレーション
            /// </summary>
            float duration;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="wait">基になるウェイト</param>
            public StepContent(Wait wait) {
                this.wait = wait;
            }

            /// <summary>
            /// ステップを進める。
            /// </summary>
            /// <returns>成功したか</returns>
            public override bool Forward() {
                // Milliseconds are converted to seconds: a duration of 2000 gives a 2-second
                // UpdateCounter in CreatePlay. Backward has nothing to undo because Forward
                // changes no state.
                duration = wait.duration.Eval() * 0.001f;
                return true;
            }

            /// <summary>
            /// ステップを戻す。
            /// </summary>
            /// <returns>成功したか</returns>
            public override bool Backward() {
                return true;
            }

            /// <summary>
            /// 演出のインスタンスを生成する。
            /// </summary>
            /// <returns>演出</returns>
            public override ActionBehaviour CreatePlay() {
                return new UpdateCounter() { Duration = duration };
            }

            bool ITextStepContent.ForwardWrapper() {
                return ForwardWrapper();
            }

            bool ITextStepContent.BackwardWrapper() {
                return BackwardWrapper();
            }
        }
    }

    /// <summary>
    /// 評価のコンポーネント
    /// </summary>
    public class Eval : XContentBase, XAssetContent, XContent {

        /// <summary>
        /// プロパティ値変更情報
        /// </summary>
        XElement content;

        /// <summary>
        /// 条件表現情報
        /// </summary>
        XElement condition;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="e">XMLの要素</param>
        /// <param name="manager">ノベルマネージャ</param>
        /// <param name="table">定数テーブル</param>
        public Eval(XElement e, NovelManager manager, ConstantValueTable table)
            : base(e, manager, table) {
            // At most one child element is expected. SingleOrDefault gives null when there is
            // none, so the step changes nothing, and throws when there is more than one.
            content = e.Elements().SingleOrDefault();
            // The if attribute is a key into the constant table's expressions, not an expression
            // itself. An unknown key only logs a warning and leaves condition null, which makes
            // the evaluation unconditional.
            string cond = e.AttributeStrictString("if");
            if (cond != null) {
                condition = table.FindExpression(cond);
                if (condition == null) {
                    Debug.LogWarning("No expression key:" + cond + " was found.");
                }
            }
        }

        /// <summary>
        /// コンテントのインスタンスを生成する。
        /// </summary>
        /// <returns>コンテント</returns>
        public IContent CreateContent() {
            return new ContentBase<Eval>(this);
        }

        /// <summary>
        /// ステップ内容のインスタンスを生成する。
        /// </summary>
        /// <param name="state">状態</param>
        /// <returns>演出</returns>
        public IStepContent CreateStep(State state) {
            return new StepContent(this, state);
        }

        /// <summary>
        /// アセットの予約をする。
        /// </summary>
        /// <param name="nest">入れ子の深さ</param>
        public void Reserve(int nest) {
        }

        public override bool CullReserve() {
            return true;
        }

        void XContent.NotifyMe() {
            NotifyMe();
        }

        int XContent.ContentId {
            get { return ContentId; }
            set { ContentId = value; }
        }

        /// <summary>
        /// 評価のコンポーネントのステップ内容
        /// </summary>
        public class StepContent : StepContentBase, ITextStepContent {

            /// <summary>
            /// 状態
            /// </summary>
            State state;
            
            /// <summary>
            /// プロパティ値変更
            /// </summary>
            Token token;

            /// <summary>
            /// 前回のプロパティ値変更情報
            /// </summary>
            XElement prevValues;

            /// <summary>
            /// 条件
            /// </summary>
            Evaluate<bool> condition;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="eval">基になる評価</param>
            /// <param name="state">状態</param>
            public StepContent(Eval eval, State state) {
                this.state = state;

                // Token and condition are parsed once per step, against the global state and this
                // step's state.LocalValues.
                var system = new XSystem(eval.manager.GlobalState, state.LocalValues);

                if (eval.content != null) {
                    token = system.Parse(eval.content);
                }
                if (eval.condition != null) {
                    condition = new VariableBool(system.Parse(eval.condition));
                }
            }

            /// <summary>
            /// ステップを進める。
            /// </summary>
            /// <returns>成功したか</returns>
            public override bool Forward() {
                if (token != null) {
                    // The condition is checked at Forward time. When it is false, no snapshot is
                    // taken and nothing is evaluated.
                    if (condition == null || condition.Eval()) {
                        // Only LocalValues are saved as XML before the token runs, so Backward
                        // restores local variables. Values in manager.GlobalState are not part of
                        // the snapshot.
                        prevValues = state.LocalValues.ToXML();
                        token.Eval();
                    }
                }

                return true;
            }

            /// <summary>
            /// ステップを戻す。
            /// </summary>
            /// <returns>成功したか</returns>
            public override bool Backward() {
                if (prevValues != null) {
                    // prevValues is null if Forward never evaluated the token, and then Backward
                    // leaves the local values as they are.
                    state.LocalValues.Load(prevValues);
                }
    
                return true;
            }

            /// <summary>
            /// 演出のインスタンスを生成する。
            /// </summary>
            /// <returns>演出</returns>
            public override ActionBehaviour CreatePlay() {
                return null;
            }

            bool ITextStepContent.ForwardWrapper() {
                return ForwardWrapper();
            }

            bool ITextStepContent.BackwardWrapper() {
                return BackwardWrapper();
            }
        }
    }

    /// <summary>
    /// イベントのコンポーネント
    /// 既定のイベントを発行するだけ
    /// </summary>
    public class Event : XContentBase, XAssetContent, XContent {

        /// <summary>
        /// 追加の属性と値のシーケンス
        /// </summary>
        Dictionary<string, string> attrs;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="e">XMLの要素</param>
        /// <param name="manager">ノベルマネージャ</param>
        /// <param name="table">定数テーブル</param>
        public Event(XElement e, NovelManager manager, ConstantValueTable table)
            : base(e, manager, table) {
            // Each attribute of the element is stored under its local name and passed on unchanged
            // as event data. The dictionary is built once and shared by every step.
            attrs = new Dictionary<string, string>();
            foreach (var attr in e.Attributes()) {
                attrs.Add(attr.Name.LocalName, attr.Value);
            }
        }

        /// <summary>
        /// コンテントのインスタンスを生成する。
        /// </summary>
        /// <returns>コンテント</returns>
        public IContent CreateContent() {
            return new ContentBase<Event>(this);
        }

        /// <summary>
        /// ステップ内容のインスタンスを生成する。
        /// </summary>
        /// <param name="state">状態</param>
        /// <returns>演出</returns>
        public IStepContent CreateStep(State state) {
            return new StepContent(this);
        }

        /// <summary>
        /// アセットの予約をする。
        /// </summary>
        /// <param name="nest">入れ子の深さ</param>
        public void Reserve(int nest) {
        }

        public override bool CullReserve() {
            return true;
        }

        void XContent.NotifyMe() {
            NotifyMe();
        }

        int XContent.ContentId {
            get { return ContentId; }
            set { ContentId = value; }
        }


        /// <summary>
        /// イベントのコンポーネントのステップ内容
        /// </summary>
        public class StepContent : StepContentBase, ITextStepContent {

            /// <summary>
            /// イベント
            /// </summary>
            Event ev;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="ev">基に成るイベント</param>
            public StepContent(Event ev) {
                this.ev = ev;
            }

            /// <summary>
            /// ステップを進める。
            /// </summary>
            /// <returns>成功したか</returns>
            public override bool Forward() {
                // Forward and Backward change nothing, so the event leaves no trace in State and
                // stepping back does not undo it.
                return true;
            }

            /// <summary>
            /// ステップを戻す。
            /// </summary>
            /// <returns>成功したか</returns>
            public override bool Backward() {
                return true;
            }

            /// <summary>
            /// 演出のインスタンスを生成する。
            /// </summary>
            /// <returns>演出</returns>
            public override ActionBehaviour CreatePlay() {
                // A zero-duration UpdateCounter carries the OnEventCall invocation as its
                // callback, so the event is raised through the counter rather than directly inside
                // CreatePlay.
                return new UpdateCounter() {
                    CallBack = () => ev.manager.OnEventCall.Call(ev.attrs),
                    Duration = 0f
                };
            }

            bool ITextStepContent.ForwardWrapper() {
                return ForwardWrapper();
            }

            bool ITextStepContent.BackwardWrapper() {
                return BackwardWrapper();
            }
        }
    }

    /// <summary>
    /// 特定のスクリプトに飛ぶコンポーネント。
    /// </summary>
    public class Goto : XContentBase, XAssetContent, XContent {

        /// <summary>
        /// 推移先のスクリプトID
        /// </summary>
        string scriptId;

        /// <summary>
        /// 実行条件
        /// </summary>
        XElement condition;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="e">XMLの要素</param>
        /// <param name="manager">ノベルマネージャ</param>
        /// <param name="table">定数テーブル</param>
        public Goto(XElement e, NovelManager manager, ConstantValueTable table)
            : base(e, manager, table) {
            // target is the required id of the script to jump to.
            scriptId = e.AttributeNNStrictString("target");

            // As in Eval, the condition attribute names a key in the constant table. An unknown
            // key logs a warning and leaves the condition null, so the jump always happens.
            string cond = e.AttributeStrictString("condition");
            if (cond != null) {
                condition = table.FindExpression(cond);
                if (condition == null) {
                    Debug.LogWarning("No expression key:" + cond + " was found.");
                }
            }
        }

        /// <summary>
        /// 参照先のスクリプトID
        /// </summary>
        public string ScriptId {
            get { return scriptId; }
        }

        /// <summary>
        /// 実行条件
        /// </summary>
        public XElement Condition {
            get { return condition; }
        }

        /// <summary>
        /// コンテントのインスタンスを生成する。
        /// </summary>
        /// <returns>コンテント</returns>
        public IContent CreateContent() {
            return new ContentBase<Goto>(this);
        }

        /// <summary>
        /// ステップ内容のインスタンスを生成する。
        /// </summary>
        /// <param name="state">状態</param>
        /// <returns>演出</returns>
        public IStepContent CreateStep(State state) {
            return new StepContent(this, state);
        }

        /// <summary>
        /// アセットの予約をする。
        /// </summary>
        /// <param name="nest">入れ子の深さ</param>
        public void Reserve(int nest) {
            // nest limits how far referenced scripts are preloaded. The target is loaded with nest
            // - 1, so each level of jumps lowers the depth: nest 2 loads the target with 1, and
            // nest 0 loads nothing.
            if (nest >= 1) {
                // ScenarioManagerのSetScenarioと違って、参照カウントを操作するのは元スクリプトのロードロード時の一回のみ
                // 本スクリプトのロードはしない。
                var scenario = table.FindScenarioScript(scriptId, manager);
                scenario.Load(nest - 1, null);
            }
        }

        void XContent.NotifyMe() {
            NotifyMe();
        }

        int XContent.ContentId {
            get { return ContentId; }
            set { ContentId = value; }
        }

        /// <summary>
        /// 推移のコンポーネントのステップ内容
        /// </summary>
        public class StepContent : StepContentBase, ITextStepContent {

            /// <summary>
            /// 推移
            /// </summary>
            Goto gt;

            /// <summary>
            /// 条件
            /// </summary>
            Evaluate<bool> condition;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="gt">基に成る推移</param>
            /// <param name="state">状態</param>
            public StepContent(Goto gt, State state) {
                this.gt = gt;
                // The condition is parsed once per step, against the global state and this step's
                // local values. Without a condition attribute the field stays null.
                if (gt.condition != null) {
                    var system = new XSystem(gt.manager.GlobalState, state.LocalValues);
                    condition = new VariableBool(system.Parse(gt.condition));
                }
            }

            /// <summary>
            /// ステップを進める。
            /// </summary>
            /// <returns>成功したか</returns>
            public override bool Forward() {
                // Forward and Backward do nothing; the jump happens only in CreatePlay.
                return true;
            }

            /// <summary>
            /// ステップを戻す。
            /// </summary>
            /// <returns>成功したか</returns>
            public override bool Backward() {
                return true;
            }

            /// <summary>
            /// 演出のインスタンスを生成する。
            /// </summary>
            /// <returns>演出</returns>
            public override ActionBehaviour CreatePlay() {
                // A false condition returns without switching scripts.
                if (!Eval()) {
                    return null;
                }

                var scenario = gt.table.FindScenarioScript(gt.scriptId, gt.manager);

                // ターゲットスクリプトに切り替える
                var main = gt.manager.MainThread;
                // Terminal records the current scenario id, script id and this Goto's ContentId as
                // the point the jump was made from. It is built from main.Script before
                // SetScenario is called with the target.
                main.Terminal = new Point(main.Script.Scenario.Id, main.Script.Id, gt.ContentId);
                main.SetScenario(scenario);

                return null;
            }

            public bool Eval() {
                // Returns true when the component has no condition; otherwise evaluates the parsed
                // condition at call time.
                return (gt.condition == null || condition.Eval());
            }

            bool ITextStepContent.ForwardWrapper() {
                return ForwardWrapper();
            }

            bool ITextStepContent.BackwardWrapper() {
                return BackwardWrapper();
            }
        }
    }


    /// <summary>
    /// レイヤーのコンポーネント
    /// </summary>
    public class Layer : XContentBase, XAssetContent, XContent {

        /// <summary>
        /// レイヤーの名前
        /// </summary>
        string name;

        /// <summary>
        /// 絵の集合
        /// </summary>
        List<Sprite> sprites;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="e">XMLの要素</param>
        /// <param name="manager">ノベルマネージャ</param>
        /// <param name="table">定数テーブル</param>
        public Layer(XElement e, NovelManager manager, ConstantValueTable table)
            : base(e, manager, table) {
            // name is required and is passed to the sprite factory together with the child
            // elements.
            name = e.AttributeNNStrictString("name");
            // Sprites are built once from the child elements; each step creates its own child
            // steps from them.
            sprites = Factory.CreateLayers(e.Elements(), name, manager, table).
                ToList();
        }

        /// <summary>
        /// コンテントのインスタンスを生成する。
        /// </summary>
        /// <returns>コンテント</returns>
        public IContent CreateContent() {
            return new ContentBase<Layer>(this);
        }

        /// <summary>
        /// ステップ内容のインスタンスを生成する。
        /// </summary>
        /// <param name="state">状態</param>
        /// <returns>演出</returns>
        public IStepContent CreateStep(State state) {
            return new StepContent(this, state);
        }

        /// <summary>
        /// アセットの予約をする。
        /// </summary>
        /// <param name="nest">入れ子の深さ</param>
        public void Reserve(int nest) {
        }

        public override bool CullReserve() {
            return true;
        }

        void XContent.NotifyMe() {
            NotifyMe();
        }

        int XContent.ContentId {
            get { return ContentId; }
            set { ContentId = value; }
        }

        /// <summary>
        /// レイヤーの情報
        /// </summary>
        public class StepContent : StepContentBase, ITextStepContent {

            /// <summary>
            /// レイヤーのコンポーネント
            /// </summary>
            Layer layer;

            /// <summary>
            /// 状態
            /// </summary>
            State state;

            /// <summary>
            /// ステップ内容
            /// </summary>
            List<IStepContent> steps;

            /// <summary>
            /// Set by Forward to true when no layer with this name existed before; it tells
            /// Backward whether to remove the layer.
            /// </summary>
            bool newLayer;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public StepContent(Layer layer, State state) {
                this.layer = layer;
                this.state = state;
                // Child steps are created once per step and reused by Forward, Backward and
                // CreatePlay, so they share one set of snapshots.
                steps = layer.sprites.Select(s => s.CreateStep(state)).ToList();
            }

            /// <summary>
            /// ステップを進める。
            /// </summary>
            /// <returns>成功したか</returns>
            public override bool Forward() {
                var prev = state.MainSet.Find(layer.name);
                newLayer = prev == null;
                // Add is called even when the layer already exists. Because newLayer is false in
                // that case, Backward leaves a layer that was there before this step.
                state.MainSet.Add(layer.name);
                foreach (var s in steps) {
                    // エラーでその後の処理を止めたくはないので、ここで止まらないようにする。
                    s.ForwardWrapper();
                }

                return true;
            }

            /// <summary>
            /// ステップを戻す。
            /// </summary>
            /// <returns>成功したか</returns>
            public override bool Backward() {
                // Children are undone in the reverse of their Forward order, and the layer is
                // removed only after all of them are undone.
                foreach (var s in steps.Reverse<IStepContent>()) {
                    // エラーでその後の処理を止めたくはないので、ここで止まらないようにする。
                    s.BackwardWrapper();
                }
                if (newLayer) {
                    state.MainSet.Remove(layer.name);
                }

                return true;
            }

            /// <summary>
            /// 演出のインスタンスを生成する。
            /// </summary>
            /// <returns>演出</returns>
            public override ActionBehaviour CreatePlay() {
                var layerSet = layer.manager.ObjectSet;
                var target = layerSet.FindLayer(layer.name);

                // プラウザで実行した場合はケアする。
                if (target == null) {
                    // A missing live layer is created here and its texture is set to bilinear
                    // filtering.
                    target = layerSet.AddLayer(layer.name, false);
                    target.Texture.filterMode = FilterMode.Bilinear;
                }

                foreach (var s in steps) {
                    // The ActionBehaviour returned by each child's CreatePlay is discarded, and
                    // the layer step itself returns null.
                    s.CreatePlay();
                }

                return null;
            }

            bool ITextStepContent.ForwardWrapper() {
                return ForwardWrapper();
            }

            bool ITextStepContent.BackwardWrapper() {
                return BackwardWrapper();
            }
        }
    }

    /// <summary>
    /// セーブのコンポーネント
    /// </summary>
    public class Save : XContentBase, XAssetContent, XContent { 

        /// <summary>
        /// 戻る文章ターゲット
        /// </summary>
        string target;

        /// <summary>
        /// 見出し
        /// </summary>
        string caption;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="e">XMLの要素</param>
        /// <param name="manager">ノベルマネージャ</param>
        /// <param name="table">定数テーブル</param>
        public Save(XElement e, NovelManager manager, ConstantValueTable table)
            : base(e, manager, table) {
            // target may be absent, in which case Forward makes no autosave. caption defaults to
            // an empty string.
            target = e.AttributeString("target");
            caption = e.AttributeString("caption", string.Empty);
        }

        /// <summary>
        /// コンテントのインスタンスを生成する。
        /// </summary>
        /// <returns>コンテント</returns>
        public IContent CreateContent() {
            return new ContentBase<Save>(this);
        }

        /// <summary>
        /// ステップ内容のインスタンスを生成する。
        /// </summary>
        /// <param name="state">状態</param>
        /// <returns>演出</returns>
        public IStepContent CreateStep(State state) {
            return new StepContent(this, state);
        }

        /// <summary>
        /// アセットの予約をする。
        /// </summary>
        /// <param name="nest">入れ子の深さ</param>
        public void Reserve(int nest) {
        }

        // NOTE: オートセーブはスクリプトの終わりの位置、
        // すでにスクリプトは終わったのでカラカラのはずなので、Reserveしない。

        public override bool CullReserve() {
            return true;
        }

        void XContent.NotifyMe() {
            NotifyMe();
        }

        int XContent.ContentId {
            get { return ContentId; }
            set { ContentId = value; }
        }

        /// <summary>
        /// セーブのステップ内容
        /// </summary>
        public class StepContent : StepContentBase, ITextStepContent {

            /// <summary>
            /// セーブ
            /// </summary>
            Save save;

            /// <summary>
            /// state is not stored; the save step needs only the component.
            /// </summary>
            public StepContent(Save save, State state) {
                this.save = save;
            }

            public override bool Forward() {
                // The autosave callback is raised on each Forward that has a target, with target
                // and caption as arguments. Backward does not undo it, and CreatePlay does
                // nothing.
                if (save.target != null) {
                    save.manager.OnAutoSave.Call(save.target, save.caption);
                }

                return true;
            }

            public override bool Backward() {
                return true;
            }

            public override ActionBehaviour CreatePlay() {
                return null;
            }

            bool ITextStepContent.ForwardWrapper() {
                return ForwardWrapper();
            }

            bool ITextStepContent.BackwardWrapper() {
                return BackwardWrapper();
            }
        }
    }
}
