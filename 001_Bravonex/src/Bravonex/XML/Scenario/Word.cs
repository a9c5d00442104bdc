/*
 * Represents one line of scenario text and maps scenario element names to the objects that run
 * them. A Word is built from a word element whose nodes become word components, wrapped by the
 * Before and After nodes of a template when the table finds one; Reserve prefetches its voice and
 * reserves those components. Its StepContent makes one step per component, joins their text, takes
 * the first speaker and prepares a backlog entry. CreatePlay runs the components' play actions,
 * reports start, wait and end to the manager, holds updates until the voice player is ready, and
 * starts auto play once both voice and text have finished. Factory dispatches on element local
 * names.
 */
using System.Xml.Linq;
using Bravonex.Class;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Bravonex.Helper;
using Bravonex.Scenario;
using Bravonex.Lib.Asset;
using Bravonex.Record;
using Bravonex.Asset;

namespace Bravonex.XML.Scenario {

  public class Word : XContentBase, XAssetContent, XContent {
    int id;
    string voice;
    string attr;
    bool clear;
    string style;
    string position;
    string charset;
    string template;
    List<XWordComponent> components;

    public Word(XElement e,  NovelManager manager, ConstantValueTable table)
      : base(e, manager, table) {
      id = e.AttributeInt("id");
      voice = e.AttributeString("voice");
      attr = e.AttributeString("attr");
      // Defaults to true; ClearWindow is registered on the play's end callback unless this is
      // turned off.
      clear = e.AttributeBool("clear", true);
      style = e.AttributeString("style", "default");
      position = e.AttributeString("position");
      charset = e.AttributeString("charset", "default");
      template = e.AttributeString("template", "default");

      // A template wraps the word's own nodes: with Before [a], nodes [x] and After [b],
      // components are built from a, x, b; when FindTemplate returns null the nodes are used as
      // they are.
      var t = table.FindTemplate(template);
      var nodes = e.Nodes();

      if(t != null) {
        nodes = t.Before.Concat(nodes).Concat(t.After);
      }

      // The word's style, position and charset are passed down as defaults that span, speaker and
      // ignore children can override.
      components = Factory.CreateWordComponents(nodes, style, position, charset, manager, table).ToList();
    }
    
    public int Id { 
      get { return id; }
    }

    public string Voice {
      get { return voice; }
    }

    public IContent CreateContent() {
      return new MyContent(this);
    }

    /// <summary>
    /// Null when the main window sprite is missing or is not a BravonexTextContainer; CreatePlay
    /// checks for that, ClearWindow does not.
    /// </summary>
    BravonexTextContainer TextContainer() {
      SpriteInterface result = manager.WindowSet.MainLayer().FindSprite(Utility.MainWindowName);
      return result as BravonexTextContainer;
    }

    public IStepContent CreateStep(State state) {
      return new StepContent(this, state);
    }

    void ClearWindow() {
      TextContainer().Clear();
    }

    /// <summary>
    /// Notifies the manager of the word id, starts a download of the voice clip when a voice is
    /// set, then reserves each component with the same nest.
    /// </summary>
    public void Reserve(int nest) {
      manager.OnWordReserve.Call(id);

      if(voice != null) {
        var voiceFactory = BravonexAssetCache.Instance.CreateFactoryByStorategy<AudioClip>(
                  CreateAudio.New(manager.RemoteRoot, voice));
        voiceFactory.Download(false);
      }

      foreach(var c in components) {
        c.Reserve(nest);
      }
    }

    public override void Load(
      bool isForward,
      bool isPlaying
    ) {
      foreach(var c in components) {
        c.Load(isForward, isPlaying);
      }
    }

    /// <summary>
    /// Explicit interface members forward to the base class's NotifyMe and ContentId.
    /// </summary>
    void XContent.NotifyMe() {
      NotifyMe();
    }

    int XContent.ContentId {
      get { return ContentId; }
      set { ContentId = value; }
    }

    public class StepContent : StepContentBase, ITextStepContent {
      Word word;

      string text;
      string speaker;
      List<ITextStepContent> steps;

      BacklogManager.MyItem backlogItem;
      
      /// <summary>
      /// Steps, text, speaker and backlog entry are fixed here, once per state.
      /// </summary>
      public StepContent(Word word, State state) {
        this.word = word;

        steps =
          word.components.Select(c => c.CreateWordStep(state)).ToList();
        // Non-null texts are joined in step order, so "Hel", null, "lo" gives "Hello"; Aggregate
        // has no seed, so it throws InvalidOperationException when no step has text.
        text =
          steps.Select(c => c.Text).Where(s => s != null).Aggregate((a, b) => a + b);

        // The first non-null speaker in step order, or null when no step has one.
        speaker =
          steps.Select(c => c.Speaker).Where(s => s != null).FirstOrDefault();

        // The backlog entry captures the word's ContentId at construction time.
        backlogItem = new BacklogManager.StandardItem() {
          ContentId = word.ContentId,
          Word = word.Id,
          Text = Text,
          Speaker = Speaker,
        };
      }
      
      public override BacklogManager.MyItem BacklogItem {
        get { return backlogItem; }
      }

      public override string Speaker {
        get { return speaker; }
      }

      public override string Text {
        get { return text; }
      }
      
      public override bool Forward() {
        foreach(var step in steps) {
          step.ForwardWrapper();
        }
        return true;
      }

      /// <summary>
      /// Steps are undone in reverse, so the last one applied is reverted first.
      /// </summary>
      public override bool Backward() {
        foreach(var step in steps.AsEnumerable().Reverse()) {
          step.BackwardWrapper();
        }
        return true;
      }

      public override ActionBehaviour CreatePlay() {
        // Parameters come from the word's own names, resolved in the table on each play.
        WordParams param = default(WordParams);
        param.style = word.table.FindTextStyle(word.style);
        param.position = word.table.FindTextPosition(word.position);
        param.charset = word.table.FindCharStyle(word.charset);

        var container = word.TextContainer();

        if(container == null) {
          throw new Exception("No text container.");
        }

        // Joins every step's play actions, with nulls dropped, into one counter; WordWait is
        // registered on its callback.
        var counter = new ContinuousCounter() {
          Counters = steps
                     .SelectMany(s => s.CreatePlay(container, param))
                     .Where(a => a != null),
        };

        // The container is flushed before WordStart reports the line to the manager.
        container.Flush();

        word.manager.WordStart(
          word.id, word.ContentId, word.attr, Speaker, Text);

        counter.AddCallBack(() => {
          word.manager.WordWait();
        });

        // PlayContent's end status is set only by Skip after the counter has ended; ClearIndent,
        // ClearWindow (when clear) and WordEnd are registered on it in that order.
        var playContent = new PlayContent(counter);

        playContent.AddCallBack(container.ClearIndent);
        
        if(word.clear) {
          playContent.AddCallBack(word.ClearWindow);
        }

        playContent.AddCallBack(word.manager.WordEnd);

        // Two handles are taken, one given to the voice player and one to the counter, and auto
        // play toward manager.Next starts only after both are done. The player also receives
        // OnReady, which unlocks the play's Update and Skip.
        var sync = new Synchronize();
        using(var s = sync.Start()) {
          word.manager.VoicePlayer.Play(word.voice, playContent.OnReady, s.Add());
          counter.AddCallBack(s.Add());
        }

        sync.AddCallback(() => {
          word.manager.VoicePlayer.AutoPlayer._Start(word.manager.Next);
        });

        return playContent;
      }

      bool ITextStepContent.ForwardWrapper() { return ForwardWrapper(); }
      bool ITextStepContent.BackwardWrapper() { return BackwardWrapper(); }

      /// <summary>
      /// Wraps the counter so nothing advances until OnReady has been invoked, and ends in two
      /// stages.
      /// </summary>
      public class PlayContent : ActionBehaviour {
        SyncActionBehaviour components;
        Callback callback;
        System.Action onReady;
        bool isReady;
        
        public PlayContent(SyncActionBehaviour components) {
          this.components = components;
          callback = new Callback();
          isReady = false;
          onReady = () => {
            isReady = true;
          };
        }
        
        public System.Action OnReady {
          get { return onReady; }
        }

        public bool HasEnded {
          get { return callback.Status; }
        }

        public void Update() {
          if(!isReady) {
            return;
          }
          components.Update();
        }

        /// <summary>
        /// Before the voice player is ready, skipping does nothing. While the counter runs, a skip
        /// skips the counter, and only a later skip, after the counter has ended, sets the end
        /// status.
        /// </summary>
        public void Skip() {
          if(!isReady) {
            return;
          }
          if(!components.HasEnded) {
            components.Skip();
          } else {
            callback.Status = true;
          }
        }

        public void AddCallBack(System.Action action) {
          callback.AddAction(action);
        }
      }
    }

    class MyContent : ContentBase<Word> {
      public MyContent(Word word) : base(word) {}

      /// <summary>
      /// Marks this content as a word for code that checks IsWord.
      /// </summary>
      public override bool IsWord {
        get { return true; }
      }
    }
  }

  /// <summary>
  /// Element names map to objects here: "jump" and "goto" both become Goto, and any name not
  /// matched falls through to CreateComponent, which returns null for names it does not know
  /// either.
  /// </summary>
  static class Factory {
    public static XContent CreateContent(
      XElement e, NovelManager manager,
      ConstantValueTable table
    ) {
      switch(e.Name.LocalName) {
      case "word":
        return new Word(e, manager, table);
      case "select":
        return new Select(e, manager, table);
      case "thread":
        return new Thread(e, manager, table);
      case "sprite":
        // Sprites created as contents get no parent name; CreateLayers passes one.
        return new Sprite(e, manager, table, null);
      case "layer":
        return new Layer(e, manager, table);
      case "window":
        return new Window(e, manager, table);
      case "jump":
      case "goto":
        return new Goto(e, manager, table);
      case "switch":
        return new Switch(e, manager, table);
      case "event":
        return new Event(e, manager, table);
      case "eval":
        return new Eval(e, manager, table);
      case "save":
        return new Save(e, manager, table);
      default:
        return CreateComponent(e, manager, table);        
      }
    }

    static XComponent CreateComponent(
      XElement e, NovelManager manager,
      ConstantValueTable table
    ) {
      switch(e.Name.LocalName) {
      case "act":
        return new Act(e, manager, table);
      case "effect":
        return new Effect(e, manager, table);
      case "transition":
        return new Transition(e, manager, table);
      case "wait":
        return new Wait(e, manager, table);
      case "join":
        return new Join(e, manager, table);
      case "skip":
        return new Skip(e, manager, table);
      case "sound":
        return new Sound(e, manager, table);
      // sound_stop and bgm_stop share SoundStop and are told apart by the player type.
      case "sound_stop":
        return new SoundStop(e, manager, table, 
                             BravonexSoundPlayer.Type.sound);
      case "bgm":
        return new BGM(e, manager, table);
      case "bgm_stop":
        return new SoundStop(e, manager, table, 
                             BravonexSoundPlayer.Type.bgm);
      case "debug":
        return new DebugLogger(e, manager, table); 
      default:
        return null; 
      }
    }

    static XWordComponent CreateWordComponent(
      XNode node, string style, string position, string charset,
      NovelManager manager, ConstantValueTable table
    ) {
      // Text nodes become Text components; other non-element nodes such as comments yield null and
      // are dropped by CreateWordComponents.
      if(node is XText) {
        return new Text(node as XText, manager);
      }

      var e = node as XElement;

      if(e == null) {
        return null;
      }

      switch(e.Name.LocalName) {
      case "br":
        return new Break();
      case "indent":
        return new Indent();
      case "replace":
        return new Replace(e, manager);
      case "img":
        return new Img(e, manager, table);
      case "span":
        return new Span(e, style, position, charset, manager, table);
      case "speaker":
        return new Speaker(e, style, position, charset, manager, table);
      case "ignore":
        return new Ignore(e, style, position, charset, manager, table);
      // Unmatched names fall back to the general components, so elements such as wait or sound can
      // appear inside word text.
      default:
        return CreateComponent(e, manager, table);
      }
    }

    /// <summary>
    /// These are deferred LINQ queries: each enumeration calls the factory again and builds new
    /// objects, so callers such as Word and SpanBase materialise the results with ToList.
    /// </summary>
    public static IEnumerable<XContent> CreateContents(
      IEnumerable<XElement> list,
      NovelManager manager, ConstantValueTable table
    ) {
      return from e in list
                     let content = Factory.CreateContent(e, manager, table)
                     where content != null select content;
    }

    public static IEnumerable<XComponent> CreateComponents(
      IEnumerable<XElement> list,
      NovelManager manager, ConstantValueTable table
    ) {
      return from e in list
        let component = Factory.CreateComponent(e, manager, table)
        where component != null select component;
    }

    /// <summary>
    /// Only sprite elements are used, and each is given the parent name.
    /// </summary>
    public static IEnumerable<Sprite> CreateLayers(
      IEnumerable<XElement> list, string parent, NovelManager manager,
      ConstantValueTable table
    ) {
      return from e in list where e.Name.LocalName == "sprite" select
             new Sprite(e, manager, table, parent);
    }

    public static IEnumerable<XWordComponent> CreateWordComponents(
      IEnumerable<XNode> list, string style, string position,
      string charset,
      NovelManager manager, ConstantValueTable table
    ) {
      return from node in list
        let component = Factory.CreateWordComponent(
                          node, style, position, charset, manager, table)
        where component != null select component;
    }
  }
}
