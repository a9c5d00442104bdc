/*
 * Declares a novel controller that exposes scenario and word ids, swaps temporary click handlers,
 * and pauses or starts reading.
 */
using System;

namespace NovelUI
{
	public interface INovelController
	{
		NovelManager Novel { get; }
		string ScenarioID { get; }
		int WordID { get; }
		
		void SetTemporaryOnCLick (Action OnClick);
		void RemoveTemporaryOnClickAction ();
		void Pause ();
		void StartReading ();
	}
}
