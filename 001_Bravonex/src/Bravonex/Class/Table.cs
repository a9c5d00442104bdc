/*
 * Holds constants parsed from scenario XML in a two-level tree: one root table for the index file,
 * plus one child table for each script key the root declares. Images, styles and expressions are
 * parsed into every table. Lookups for these check the table itself before walking up to its
 * parent, so a child's entries shadow the root's. Script and child-table lookups always go to the
 * root, which pairs them on demand into cached scenario scripts.
 */
using Bravonex.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Bravonex.Class {
	public class ConstantValueTable {
		/// <summary>
		/// A null parent marks the root table, the only one that creates scripts, children and the
		/// scenario-script cache. Child tables leave these null and forward every lookup of them to
		/// the root.
		/// </summary>
		private ConstantValueTable parent = null;

		private ScriptTable scripts = null;
        private Dictionary<string, ConstantValueTable> children = null;
		private Dictionary<string, XML.Scenario.Script> scenarioScripts = null;
		private ImageTable images;
		private StyleTable styles;
		private ExpressionTable expressions;

		public ConstantValueTable(ConstantValueTable parent) {
			this.parent = parent;
			if (parent == null) {
				scripts = new ScriptTable();
                children = new Dictionary<string, ConstantValueTable>();
				scenarioScripts = new Dictionary<string, XML.Scenario.Script>();
			}
			images = new ImageTable();
			styles = new StyleTable();
			expressions = new ExpressionTable();
		}

		public Vector2 Resolution { get; set; }

		public void ParseScript(XElement e) {
			if (parent != null) {
				throw new Exception("Definition of scenario is forbidden in except index file.");
			}
			// Each returned key gets a child table that takes a copy of the current Resolution, so
			// Resolution must be set before this call. A key already added by an earlier call
			// makes Dictionary.Add throw.
			var keys = scripts.Parse(e);
			foreach (var key in keys) {
				var table = new ConstantValueTable(this);
                table.Resolution = Resolution;
				children.Add(key, table);
			}
		}

		public void ParseImage(XElement e) {
			images.Parse(e);
		}

		public void ParseStyle(XElement e) {
			// Styles are parsed against this table's Resolution, so it has to be assigned before
			// ParseStyle is called.
			styles.Parse(e, Resolution);
		}

		public void ParseExpression(XElement e) {
			expressions.Parse(e);
		}

		private ConstantValueTable FindTable(string key) {
			if (parent != null) { return parent.FindTable(key); }
			ConstantValueTable ret;
			children.TryGetValue(key, out ret);
			return ret;
		}

		private ScriptTable.Script FindScript(string key) {
			if (parent != null) { return parent.FindScript(key); }
			return scripts.FindScript(key);
		}

		/// <summary>
		/// The first call for a key builds the scenario script from the root's parsed script entry
		/// and the matching child table, then caches it. Later calls return the cached object even
		/// when a different manager is passed. If either part is missing, the call throws instead
		/// of returning null.
		/// </summary>
		public XML.Scenario.Script FindScenarioScript(string key, NovelManager manager) {
			if (parent != null) { return parent.FindScenarioScript(key, manager); }
			XML.Scenario.Script script;
			if (scenarioScripts.TryGetValue(key, out script)) { return script; }

			var s = FindScript(key);
			var t = FindTable(key);
			if (s != null && t != null) {
				script = new XML.Scenario.Script(s, t, manager);
				scenarioScripts.Add(key, script);
				return script;
			}
			throw new Exception("No such scenario:" + key);
		}

		/// <summary>
		/// Returns null only when no table up the chain has the key.
		/// </summary>
		public XElement FindImage(string key) {
            var result = images.FindImage(key);
			return ((result == null) && (parent != null)) ? parent.FindImage(key) : result;
		}

		/// <summary>
		/// Object-scoped images are stored under "name:key", so objectName "bg" with key "day"
		/// looks up "bg:day".
		/// </summary>
		public XElement FindImage(string key, string objectName) {
			if (objectName == null) { return FindImage(key); }
			return FindImage(objectName + ":" + key);
		}

		public StyleTable.TextStyle FindTextStyle(string key) {
			var result = styles.FindTextStyle(key);
			return ((result == null) && (parent != null)) ? parent.FindTextStyle(key) : result;
		}

		public StyleTable.CharacterStyle FindCharStyle(string key) {
			var result = styles.FindCharStyle(key);
			return ((result == null) && (parent != null)) ? parent.FindCharStyle(key) : result;
		}

		public StyleTable.TextPosition FindTextPosition(string key) {
			var result = styles.FindTextPosition(key);
			return ((result == null) && (parent != null)) ? parent.FindTextPosition(key) : result;
		}

		public StyleTable.WindowStyle FindWindowStyle(string key) {
			var result = styles.FindWindowStyle(key);
			return ((result == null) && (parent != null)) ? parent.FindWindowStyle(key) : result;
		}

		public StyleTable.Template FindTemplate(string key) {
			var result = styles.FindTemplate(key);
			return ((result == null) && (parent != null)) ? parent.FindTemplate(key) : result;
		}

		public XElement FindExpression(string key) {
			var result = expressions.FindExpression(key);
			return ((result == null) && (parent != null)) ? parent.FindExpression(key) : result;
		}
	}

	public class ExpressionTable {
		private Dictionary<string, XElement> expressions;

		public ExpressionTable() {
			expressions = new Dictionary<string, XElement>();
		}

		public void Parse(
			XElement root
		) {
			// Each expression element must contain exactly one child element, otherwise Single
			// throws.
			var exs = root.Elements("expression")
				.Select(e => new { Key = e.AttributeNNString("key"), Element = e.Elements().Single() });
			foreach (var ex in exs) {
				// Duplicate keys are rejected across every Parse call on this table, not just
				// within one root element.
				if (expressions.ContainsKey(ex.Key)) { throw new Exception("Key:" + ex.Key +" of the expression is already defined."); }
				expressions.Add(ex.Key, ex.Element);
			}
		}

		public XElement FindExpression(string key) {
			// A null key throws, whereas an unknown key returns null so that callers can fall back
			// to the parent.
			if (key == null) { throw new Exception("Key must not be null on fetching expression."); }
			XElement ret;
			expressions.TryGetValue(key, out ret);
			return ret;
		}
	}

	public class ImageTable {
		private Dictionary<string, XElement> images;

		public ImageTable() {
			images = new Dictionary<string, XElement>();
		}

		public void Parse(XElement root) {
			// Children of an object element are registered as "name:key". Every other top-level
			// child is registered directly under its own key attribute.
			var objs = root.Elements("object")
				.Select(obj => new { Name = obj.AttributeNNStrictString("name"), Images = obj.Elements() });
			foreach(var obj in objs) {
				foreach(var image in obj.Images) {
					AddImage(image, obj.Name, image.AttributeNNString("key"));
				}
			}
			// Object wrappers are skipped here so they are not registered as images themselves.
			var normalImages = root.Elements().Where(e => e.Name != "object");
			foreach(var image in normalImages) {
				AddImage(image, image.AttributeNNString("key"));
			}
		}

		public XElement FindImage(string key) {
			if (key == null) { throw new Exception("Key must not be null on fetching image."); }
			XElement ret;
			images.TryGetValue(key, out ret);
			return ret;
		}

		private void _AddImage(XElement image, string key) {
			if (images.ContainsKey(key)) { throw new Exception("Key:" + key +" of the image is already defined."); }
			images.Add(key, image);
		}

		private void AddImage(XElement image, string name) {
			if (image != null) { _AddImage(image, name); }
		}

		private void AddImage(XElement image, string objectName, string name) {
			if (image != null) { _AddImage(image, objectName + ":" + name); }
		}
	}
}
