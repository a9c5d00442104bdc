/*
 * Builds the purchase catalog from the XML text asset named "catalog" in Resources. Items under
 * the element named after the current platform are read first, then those under "common". An id
 * that has already been added is skipped, so platform entries take precedence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace LanmeTia {
namespace Billing {
	public class Catalog {
		public readonly List<Item> Items = new List<Item>();

		public void LoadXML() {
			var doc = new XmlDocument();
			// A null resolver keeps external resources referenced by the XML from being fetched.
			doc.XmlResolver = null;
			var asset = Resources.Load<TextAsset>("catalog");
			doc.LoadXml(asset.text);
			string platform = Application.platform.ToString();
			addItems(Items, doc.DocumentElement, platform);
			// For example, on Android an id "gem" listed as consumable under Android and as
			// persistent under common ends up consumable.
			addItems(Items, doc.DocumentElement, "common");
		}

		private void addItems(List<Item> items, XmlElement nodes, string name) {
			foreach (XmlNode group in nodes.ChildNodes) {
				if (group.NodeType != XmlNodeType.Element || group.Name != name)
					continue;

				foreach (XmlNode node in group.ChildNodes) {
					if (node.NodeType != XmlNodeType.Element || node.Name != "item")
						continue;

					var item = parseItem((XmlElement)node);
					if (items.All(x => x.Id != item.Id))
						items.Add(item);
				}
			}
		}

		private Item parseItem(XmlElement elem) {
			string id = elem.GetAttribute("id");
			string type = elem.GetAttribute("type");
			if (id == null || type == null)
				throw new Exception("Invalid purchase catalog!");

			if (type == "consumable")
				return new Item(id, BillingType.CONSUMABLE);
			if (type == "persistent")
				return new Item(id, BillingType.PERSISTENT);

			// Any type value other than consumable or persistent rejects the whole catalog.
			throw new Exception("Item type must be consumable/persistent.");
		}

		public class Item {
			public readonly string Id;
			public readonly BillingType Type;

			public Item(string id, BillingType type) {
				Id = id;
				Type = type;
			}
		}
	}
}
}
