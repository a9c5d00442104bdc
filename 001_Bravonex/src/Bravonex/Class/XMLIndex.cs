/*
 * Loads an index XML through the asset cache and reads its meta elements into settings and a
 * name-to-content map. It then hands every other top-level element to preprocessing. Until the
 * load callback has run, the properties keep the values set at the start of Load. Resolution lives
 * in the ConstantValueTable passed to Load, not in this object.
 */
using System.Collections.Generic;
using System;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Linq;
using Bravonex.Helper;
using Bravonex.XML.PreProcess;
using Bravonex.Lib.Asset;
using Bravonex.Asset;

namespace Bravonex.Class
{
    public class XMLIndex
    {
        private class Meta
        {
            public string Name  { get; set; }
            public string Content { get; set; }
        }

        string initialScenario;
        public String InitialScenario { get { return initialScenario; } }
        string remoteRoot;
        public string RemoteRoot { get { return remoteRoot; } }

        /// <summary>
        /// Reads and writes go to table, so this works only after Load has assigned table.
        /// </summary>
        public Vector2 Resolution {
            get {
                return table.Resolution;
            }
            private set {
                table.Resolution = value;
            }
        }
        ConstantValueTable table;
        public ConstantValueTable Table {   get { return table; } }

        Dictionary<string, string> metaData;
        public Dictionary<string, string> MetaData { get { return metaData; } }

        public XMLIndex()
        {
            metaData = new Dictionary<string, string>();
        }

        private void Clear()
        {
            initialScenario = null;
            remoteRoot = "file://" + Application.dataPath;
            Resolution = new Vector2(1280, 720);
            metaData.Clear();
        }

        public void Load(string remoteRoot, string _indexPath, ConstantValueTable table, bool ignoreScenario, Action onStart)
        {
            // table must be assigned before Clear, because Clear writes Resolution into it. The
            // remoteRoot argument then replaces the default from Clear, and a location meta can
            // replace it again.
            this.table = table;
            Clear();
            this.remoteRoot = remoteRoot;
            var factory = BravonexAssetCache.Instance.CreateFactoryByStorategy(CreateText.New(remoteRoot, _indexPath));
            var assetInstance = factory.Create();
            assetInstance.AddLoadCallback((asset) => {
                // Referencing assetInstance inside the callback keeps it reachable until the
                // callback runs.
                GC.KeepAlive(assetInstance);
                var doc = XDocument.Parse(asset);
                var root = doc.Root;
                var metas = from meta in root.Elements("meta")
                            select new Meta {
                                Name = meta.AttributeNNStrictString("name"),
                                Content = meta.AttributeNNString("content"),
                            };
                // Metas are applied in document order, so a later entry overrides initialScenario,
                // location or resolution. A repeated name of any other kind throws in
                // Dictionary.Add.
                foreach (var meta in metas) {
                    switch (meta.Name) {
                    case "initialScenario":
                        initialScenario = meta.Content;
                        break;
                    case "location":
                        this.remoteRoot = meta.Content;
                        break;
                    case "resolution":
                        // A value such as 1280x720 passes and is split at x into width 1280 and
                        // height 720.
                        if (!Regex.IsMatch(meta.Content, @"[0-9]+x[0-9]+")) {
                            throw new Exception("Invalid screen size:" + meta.Content);
                        }
                        var nums = meta.Content.Split('x');
                        Resolution = new Vector2(int.Parse(nums[0]), int.Parse(nums[1]));
                        break;
                    default:
                        // その他のメタ情報
                        metaData.Add(meta.Name, meta.Content);
                        break;
                    }
                }
                // When ignoreScenario is true, the index may omit initialScenario.
                if (!ignoreScenario && initialScenario == null) {
                    throw new Exception("Initial scenario is not set.");
                }
                // Meta handling finishes first, so the RemoteRoot passed to Eval already reflects
                // any location meta.
                var pres = PreProcessParser.Parse(from e in root.Elements()
                                                  where e.Name.LocalName != "meta"
                                                  select e);
                var synchronize = new Synchronize ();
                // Each preprocess entry gets its own handle from members.Add() while the using
                // block is open. onStart is registered on the synchronizer only after the block
                // has been disposed.
                using (var members = synchronize.Start ()) {
                    foreach (var p in pres) {
                        p.Eval (table, RemoteRoot, members.Add ());
                    }
                }
                synchronize.AddCallback (onStart);
            });
        }
    }
}
