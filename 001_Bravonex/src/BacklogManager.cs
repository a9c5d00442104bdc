using System.Collections.Generic;

namespace Bravonex
{
	/// <summary>
	/// The backlog opened by NovelManager.CallBacklog over the play records; play stays stopped until
	/// Close. Only what the engine core needs is here: the list, its items and jumping come with the
	/// backlog UI.
	/// </summary>
	public class BacklogManager
	{
		NovelManager manager;
		List<Record.Scenario> records;

		public BacklogManager(NovelManager manager, List<Record.Scenario> records)
		{
			this.manager = manager;
			this.records = records;
		}

		/// <summary>
		/// Lets the main thread play again.
		/// </summary>
		public void Close()
		{
			manager.MainThread.CloseBacklog();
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
