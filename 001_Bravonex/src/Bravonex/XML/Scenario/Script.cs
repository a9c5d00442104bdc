/*
 * Turns one scenario script file into a stream of contents for step procedures. Load fetches the
 * XML through the asset cache and walks its elements on a sub thread. It sets preprocess elements
 * aside and sends content elements to the main thread in batches of 60, where each batch's
 * preprocesses are evaluated before its elements are converted. A procedure created after some
 * contents exist gets those contents replayed to it, and later ones reach every procedure through
 * contentCallback. Contents whose CullReserve returns false are also queued for ReserveCoroutine,
 * and the shared callback fires once the last batch is done, marking each step from Create
 * completed and running Load's onFinish actions.
 */
using Bravonex.Class;
using System.Xml.Linq;
using System;
using System.Collections.Generic;
using System.Collections;
using Bravonex.Lib.Thread;
using UnityEngine;
using Bravonex.Lib.Asset;
using Bravonex.Helper;
using Bravonex.Asset;
using Bravonex.Scenario;
using Bravonex.XML.PreProcess;
using Bravonex.Record;

namespace Bravonex.XML.Scenario {
  public class Script {
    ScriptTable.Script script;
    ConstantValueTable table;
    NovelManager manager;
    /// <summary>
    /// Keeps every converted content in order, so a procedure created mid-load or after it still
    /// receives the full list.
    /// </summary>
    List<XContent> xcontents;
    /// <summary>
    /// Pending reservations, drained one per frame by ReserveCoroutine; a coroutine is started only
    /// when this queue is empty at enqueue time.
    /// </summary>
    Queue<ReserveWorker> reserveQueue;
    Action<XContent> contentCallback;
    Callback callback;
    /// <summary>
    /// Set by the first Load that passes the nest check and never cleared here, so later calls only
    /// add their onFinish to callback.
    /// </summary>
    bool loading;
    /// <summary>
    /// Next id handed out by ConvertXML; it is reset to 0 when a load starts, so ids follow file
    /// order across batches, and elements for which Factory returns null consume no id.
    /// </summary>
    int contentId;
    
    public Script(ScriptTable.Script script, ConstantValueTable table,
                  NovelManager manager) {
      this.script = script;
      this.table = table;
      this.manager = manager;
      xcontents = new List<XContent>();
      reserveQueue = new Queue<ReserveWorker>();
      callback = new Callback();
      loading = false;
    }
    
    public ScriptTable.Scenario Scenario {
      get { return script.Scenario; }
    }

    public ConstantValueTable Table {
      get { return table; }
    }

    public string Path {
      get { return script.Src; }
    }

    public string Id {
      get { return script.Id; }
    }

    /// <summary>
    /// Returns the same value as Id.
    /// </summary>
    public string Name {
      get { return script.Id; }
    }

    public Callback Callback {
      get { return callback; }
    }

    /// <summary>
    /// True once callback has been called, after the whole script has been converted or after the
    /// load gave up on an exception.
    /// </summary>
    public bool CompleteStep {
      get { return callback.Status; }
    }

    /// <summary>
    /// Replays the contents converted so far to the new subscriber in their original order, then
    /// subscribes it for later ones; the first subscriber is stored as a clone of the delegate.
    /// </summary>
    void AddContentCallback(Action<XContent> _callback) {
      foreach(var xcontent in xcontents) {
        _callback.Call(xcontent);
      }
      if(contentCallback != null) {
        contentCallback += _callback;
      } else {
        contentCallback = _callback.Clone() as Action<XContent>;
      }
    }

    /// <summary>
    /// Subscribers are notified before the content is recorded, so a subscriber added later
    /// receives this content once, through the replay in AddContentCallback.
    /// </summary>
    void PushContent(XContent xcontent) {
      contentCallback.Call(xcontent);
      xcontents.Add(xcontent);
    }
    
    public StepProcedure<IContent> Create() {
      return Create(manager.State);
    }
    
    /// <summary>
    /// Each call also starts the scenario through manager.ScenarioStart, and the returned step is
    /// marked completed from callback when the load ends.
    /// </summary>
    public StepProcedure<IContent> Create(State state) {
      var step = new StepProcedure<IContent>(state);
      AddContentCallback((xcontent) => {
        step.Push(xcontent.CreateContent());
      });      
      callback.AddAction(() => {
        step.IsCompleted = true;
      });
      manager.ScenarioStart(script);
      return step;
    }

    /// <summary>
    /// Each preprocess gets one handle from the Synchronize; onFinish is attached only after the
    /// using block closes, once all handles have been taken.
    /// </summary>
    void EvalPreProcess(IEnumerable<IPreProcess> list, System.Action onFinish) {
      var sync = new Synchronize();
      using(var s = sync.Start()) {
        foreach(var pre in list) {
          pre.Eval(table, manager.RemoteRoot, s.Add());
        }
      }
      sync.AddCallback(onFinish);
    }
    
    /// <summary>
    /// nest is not used for conversion; it is only carried along to Reserve for contents that don't
    /// cull their reservation.
    /// </summary>
    void ConvertXML(IEnumerable<XElement> list, int nest) {
      foreach(var e in list) {
        var content = Factory.CreateContent(e, manager, table);
        if(content == null) {
          continue;
        }
        content.ContentId = contentId++;
        if(!content.CullReserve()) {
          // The coroutine starts before the first enqueue, so one coroutine drains the queue;
          // after it empties, the next queued content starts a new one.
          if(reserveQueue.Count == 0) {
            MainThreadQueue.Instance.AddCoroutine(ReserveCoroutine());
          }
          reserveQueue.Enqueue(new ReserveWorker() {
                                     nest = nest, content = content,
                               });
        }
        PushContent(content);
      }
    }

    public void Load(int nest, System.Action onFinish) {
      if(nest < 0) {
        onFinish.Call();
        return;
      }

      // Registered before the loading check, so a caller arriving while a load is running is
      // notified by the same completion.
      callback.AddAction(onFinish);
      if(loading) {
        return;
      }
      loading = true;
      var scriptFactory = BravonexAssetCache.Instance.CreateFactoryByStorategy<IStreamXML>(
                CreateStreamXML.New(manager.RemoteRoot, script.Src));
      var scriptAsset = scriptFactory.Create();
      contentId = 0;
      scriptAsset.AddLoadCallback((xml) => {
        MainThreadQueue.Instance.AddToSubThread(() => {
          // Each batch starts after the one before it has converted, so contents keep the file's
          // order even when preprocesses finish later.
          var converted = new Callback();
          converted.Call();
          try {
            var queue = new List<XElement>();
            var preProcesses = new List<IPreProcess>();

            // Snapshots the pending elements and preprocesses, clears them, and schedules that
            // batch on the main thread behind the previous batch's callback; next is called after
            // conversion so the following batch can run.
            Action<System.Action> sync = (_onFinish) => {
              var _queue = new List<XElement>(queue);
              var _preProcesses = new List<IPreProcess>(preProcesses);
              var previous = converted;
              var next = converted = new Callback();

              if(_preProcesses.Count > 0) { 
                MainThreadQueue.Instance.AddToMainThread(Priority.low, () => previous.AddAction(() => {
                  EvalPreProcess(_preProcesses, () => {
                    ConvertXML(_queue, nest);
                    _onFinish.Call();
                    next.Call();
                  });
                }));
              } else {
                MainThreadQueue.Instance.AddToMainThread(Priority.low, () => previous.AddAction(() => {
                  ConvertXML(_queue, nest);
                  _onFinish.Call();
                  next.Call();
                }));
              }

              queue.Clear();
              preProcesses.Clear();
            };
            
            // i counts only content elements, so a flush happens at every 60th one: 130 content
            // elements give batches of 60, 60 and 10. Preprocesses travel with the batch in which
            // they were collected.
            int i = 0;
            foreach(var e in xml) {
              var pre = PreProcessParser.Parse(e);
              if(pre != null) {
                preProcesses.Add(pre);
              } else {
                queue.Add(e);
                if((++i) % 60 == 0) {
                  sync.Call(null);
                }
              }
            }

            // The final batch takes whatever remains, possibly no elements, and only its
            // completion schedules callback.Call, at high priority.
            sync.Call(() => {
              MainThreadQueue.Instance.AddToMainThread(Priority.high, () => {
                callback.Call();
              }); 
            });
          } catch(Exception e) {
            Debug.LogException(e);
            // The load still completes after the batches already sent, so its waiters go on.
            MainThreadQueue.Instance.AddToMainThread(Priority.low, () => converted.AddAction(callback.Call));
          }
        });
      });
    }
    
    /// <summary>
    /// Reserves one queued content per frame, so reservation work is spread over frames.
    /// </summary>
    public IEnumerator ReserveCoroutine() {
      while(reserveQueue.Count > 0) {
        var worker = reserveQueue.Dequeue();
        worker.content.Reserve(worker.nest);
        yield return null;
      }
    }

    /// <summary>
    /// Pairs a content with the nest value of the Load that converted it.
    /// </summary>
    struct ReserveWorker {
      public int nest;
      public XContent content;
    }
  }
}
