/*
 * Resolves scenario ids to parsed scripts, loading the source text through the asset cache when a
 * script is not already in parsedScript. AddIndex records which source path holds each id.
 * FindScenario answers from parsedScript, or else loads that path, runs ParseScript on the text
 * and throws if the id is still absent. GetState rebuilds a State by parsing the first save of a
 * record group. It then walks the group's nodes in order through GetStateFromScenario, each step
 * continuing from the previous step's State.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravonex.XML;
using Bravonex.Helper;
using Bravonex.Record;
using Bravonex.Lib.Asset;
using UnityEngine;

public class BravonexXMLScenario : MonoBehaviour {
  private const int MaxCacheSize = 20;
  private Dictionary<string, string> scenarioMap;
  private Dictionary<string, Bravonex.XML.Scenario.Script> parsedScript;

  void ParseScript(string text, string path) {
  }

  public void AddIndex(string scenario, string source) {
    if (scenarioMap.ContainsKey(scenario)) {
      throw new Exception("Duplicate scenario index:" + scenario);
    }
    scenarioMap.Add(scenario, source);
  }

  public void FindScenario(string id, Action<Bravonex.XML.Scenario.Script> callback) {
    string path;
    Bravonex.XML.Scenario.Script scenario;
    // A cached script reaches the callback before FindScenario returns; otherwise the callback
    // runs later, when the load completes.
    if (parsedScript.TryGetValue(id, out scenario)) {
      callback.Call(scenario);
      return;
    }
    if (!scenarioMap.TryGetValue(id, out path)) {
      throw new Exception("Could not find index of scenario:" + id);
    }
    var factory = BravonexAssetCache.Instance.CreateFactoryByStorategy(Bravonex.Asset.CreateText.New(GetComponent<NovelManager>().RemoteRoot, path));
    AssetInstance<string> instance = factory.Create();
    instance.AddLoadCallback((asset) => {
      ParseScript(asset, path);
      // This check runs inside the load callback, so an id the loaded file does not define throws
      // there and not from FindScenario.
      if (!parsedScript.TryGetValue(id, out scenario)) {
        throw new Exception("Could not find scenario:" + id + " on " + path);
      }
      callback.Call(scenario);
    });
  }

  public void RemoveScenario(string id) {
    parsedScript.Remove(id);
  }

  public void Clear() {
    scenarioMap.Clear();
    parsedScript.Clear();
  }

  public void GetState(Bravonex.Record.Scenario nodeGroup, int nodeIndex, string scenarioId, int contentId, Action<State> onFinish) {
    // The group's first node must carry an initial save, because it is the starting state.
    if (!nodeGroup.FirstNode.HasInitial || nodeGroup.FirstNode.Saves.Count == 0) {
      throw new System.Exception();
    }
    var save = nodeGroup.FirstNode.Saves.First();
    var state = save.Parse();
    // With nodeIndex 2, nodes 0 and 1 are replayed before the target scenarioId and contentId are
    // applied; with 0 the saved state goes straight to the target.
    if (nodeIndex > 0) { 
      RecurciveGetState(nodeGroup, state, 0, nodeIndex, _state => {
        GetStateFromScenario(_state, scenarioId, contentId, onFinish);
      });
    } else {
      GetStateFromScenario(state, scenarioId, contentId, onFinish);
    }
  }

  void RecurciveGetState(Bravonex.Record.Scenario nodeGroup, State state, int startIndex, int endIndex, Action<State> onFinish) {
    var node = nodeGroup.Node(startIndex);
    GetStateFromScenario(state, node.Terminal.ScriptId, node.Terminal.ContentId, _state => {
      // The index is incremented before the comparison, so with endIndex 2 nodes 0 and 1 run and
      // node 2 does not.
      if (++startIndex >= endIndex) {
        onFinish.Call(_state);
      } else {
        RecurciveGetState(nodeGroup, _state, startIndex, endIndex, onFinish);
      }
    });
  }

  void GetStateFromScenario(State state, string scenarioId, int contentId, Action<State> onFinish) {
    FindScenario(scenarioId, scenario => {
    });
  }

  void Awake() {
    scenarioMap = new Dictionary<string, string>();
    parsedScript = new Dictionary<string, Bravonex.XML.Scenario.Script>();
  }
}
