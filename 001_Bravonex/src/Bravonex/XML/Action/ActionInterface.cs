using Bravonex.Record;
using Bravonex.XML.Scenario;

namespace Bravonex.XML.Action
{
	/// <summary>
	/// Reserve comes before Load; isForward tells Load which way playback is moving.
	/// </summary>
	public interface ActionInterface
	{
		void Reserve ();	//for loading or unloading image
		void Load (bool isForward, bool isPlaying);	//for loading or unloading image
		StepEval Eval (Record.Sprite current);
	}
}
