/*
 * Chooses which contents to load around a position. StepProcedure pushes the content id of each
 * Word item, and Load walks the ids up to the word loadMargin words away, calling Load on each
 * step's Content. The ids are searched with BinarySearch, so they must be pushed in ascending
 * order. Each id found is then used directly as a step index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Bravonex.Scenario {
    public class LoadObserver<Type> where Type : class, IContent {
	readonly int loadMargin;
	List<int> wordIds;
	IStepProcedure<Type> steps;

	public LoadObserver(IStepProcedure<Type> steps) {
	    loadMargin = 3;
	    this.steps = steps;
	    wordIds = new List<int>();
	}

	public void PushWordId(int id) {
	    wordIds.Add(id);
	}

	/// <summary>
	/// Forward example with wordIds [2,5,9,14,20] and contentId 6: BinarySearch returns ~2 and
	/// lower gives 1, so end is wordIds[4] = 20 and ids 7 to 20 load. When fewer than loadMargin
	/// words follow, the range runs to the last step.
	/// </summary>
	public void Load(int contentId, bool isForward, bool isPlaying) {
	    int position = wordIds.BinarySearch(contentId);
	    IEnumerable<int> targets;
	    if(isForward) {
		Func<int, int> lower = i => i < 0 ? ~i - 1 : i;
		Func<int, int> last = i =>
		    i + loadMargin < wordIds.Count ? wordIds[i + loadMargin] : steps.Count - 1;
		int end = last(lower(position));
		targets = Enumerable.Range(contentId + 1, Math.Max(end - contentId, 0));
	    } else {
		Func<int, int> upper = i => i < 0 ? ~i : i;
		Func<int, int> first = i =>
		    i - loadMargin >= 0 ? wordIds[i - loadMargin] : 0;
		// Backward example with the same ids and contentId 14: upper gives 3 and first gives
		// wordIds[0] = 2, so ids 13 down to 2 load in that order. Near the start, the range runs
		// down to 0.
		int start = first(upper(position));
		targets = Enumerable.Range(start, Math.Max(contentId - start, 0)).Reverse();
	    }
	    foreach(int id in targets) {
		steps.Item(id).Content.Load(isForward, isPlaying);
	    }
	}
    }
}
