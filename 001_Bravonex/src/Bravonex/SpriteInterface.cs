/*
 * Declares a named, indexed sprite with a sorting index, a destroy callback and action variables;
 * Show and Hide each return an ICounter.
 */
using UnityEngine;
using Bravonex.Helper;
using ObjectModel;

namespace Bravonex
{
	public interface SpriteInterface
	{
		string Name { get; set;}
		int Index { get; }

		int SortingIndex { get; set;}
		Callback OnDestroyCallback { get; set;}

		ActionVariables Variables { get; set;}


		ICounter Show(ImageInterface image);
        ICounter Hide();
	}
}
