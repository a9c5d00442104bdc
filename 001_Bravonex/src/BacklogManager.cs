using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Bravonex
{
	/// <summary>
	/// The backlog opened by NovelManager.CallBacklog over the play records; play stays stopped until
	/// Close. Its log lists the lines read so far; an item rebuilds the screen of its line or takes
	/// play back to it.
	/// </summary>
	public class BacklogManager
	{
		NovelManager manager;
		List<Record.Scenario> records;
		Log currentLog;

		public BacklogManager(NovelManager manager, List<Record.Scenario> records)
		{
			this.manager = manager;
			this.records = records;
			currentLog = new Log(this);
		}

		/// <summary>
		/// The lines read so far, in order; the current line is the last.
		/// </summary>
		public Log CurrentLog
		{
			get { return currentLog; }
		}

		/// <summary>
		/// Lets the main thread play again.
		/// </summary>
		public void Close()
		{
			manager.MainThread.CloseBacklog();
		}

		public class Log
		{
			List<BacklogManager.Item> items = new List<BacklogManager.Item>();

			/// <summary>
			/// Every script node that has steps, each up to the content it stands on (where it was
			/// left, or the current one); the words reached there are its lines.
			/// </summary>
			public Log(BacklogManager owner)
			{
				for (int g = 0; g < owner.records.Count; g++)
				{
					for (int n = 0; n < owner.records[g].NodesCount; n++)
					{
						var step = owner.records[g].Node(n).Step;
						if (step == null) continue;
						foreach (var content in step.List.Take(step.Index + 1))
						{
							var line = content.Step != null ? content.Step.BacklogItem as StandardItem : null;
							if (line != null) items.Add(new BacklogManager.Item(owner, g, n, line));
						}
					}
				}
			}

			public int CurrentIndex
			{
				get { return items.Count - 1; }
			}

			public IEnumerable<BacklogManager.Item> Items
			{
				get { return items; }
			}

			public BacklogManager.Item Item(int index)
			{
				return items[index];
			}
		}

		/// <summary>
		/// One line of the log: where it was read and what it said.
		/// </summary>
		public class Item
		{
			BacklogManager owner;
			int group;
			int node;
			StandardItem line;

			public Item(BacklogManager owner, int group, int node, StandardItem line)
			{
				this.owner = owner;
				this.group = group;
				this.node = node;
				this.line = line;
			}

			public string Speaker { get { return line.Speaker; } }
			public string Text { get { return line.Text; } }

			/// <summary>
			/// Closes the backlog and loads the path up to this line as a save of it would be loaded.
			/// </summary>
			public void Jump(Action onDone)
			{
				var path = owner.records.Take(group + 1).Select(r => r.Clone()).ToList();
				var last = path.Last();
				while (last.NodesCount > node + 1) last.PopNode();
				last.LastNode.Terminal = null;
				var save = new XElement("save",
					new Record.Point(last.Id, last.LastNode.Id, line.ContentId).Write(),
					path.Select(r => r.Write()));
				var manager = owner.manager;
				owner.Close();
				manager.Load(save.ToString(), onDone);
			}

			/// <summary>
			/// Replays the records to the end of this line on a state of their own and gives the
			/// picture of its main layer set; the play position stays where it is.
			/// </summary>
			public void Load(Action<RenderTexture> onLoaded)
			{
				var manager = owner.manager;
				var scenario = owner.records[group];
				manager.IsReplaying = true;
				manager.GetInitialState(scenario, node, (table, state) =>
				{
					var script = table.FindScenarioScript(scenario.Node(node).Id, manager);
					var step = script.Create(state);
					script.Load(0, () =>
					{
						step.StepTo(line.ContentId + 1);
						manager.IsReplaying = false;
						manager.SnapState(step.State, script.Table, onLoaded);
					});
				});
			}
		}

		/// <summary>
		/// What one step leaves in the backlog.
		/// </summary>
		public abstract class MyItem
		{
		}

		/// <summary>
		/// A line of text: its content, word id, text and speaker.
		/// </summary>
		public class StandardItem : MyItem
		{
			public int ContentId { get; set; }
			public int Word { get; set; }
			public string Text { get; set; }
			public string Speaker { get; set; }
		}
	}
}
