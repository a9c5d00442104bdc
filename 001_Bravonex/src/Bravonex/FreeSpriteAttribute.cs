/*
 * Holds a sprite's name, sorting index, destroy callback and ActionVariables until an image
 * controller is created, then copies them onto it. Origin and Index have no storage of their own:
 * they read and write the held ActionVariables, so Init must fill the holder before anything
 * touches them. Create instantiates under the parent GameObject, and Show is Create followed by
 * FadeIn.
 */
using System;
using System.Linq;

using UnityEngine;
using Bravonex.Helper;

namespace Bravonex {
	public class FreeSpriteAttribute : SpriteInterface {
		string name;
		public string Name{
			get { return name; }
			set { name = value; }
		}

		public Vector2 Origin {
			get { return Variables.PositionOrigin; }
			set { Variables.PositionOrigin = value; }
		}

		public int Index {
			get { return Variables.Index; }
			set { Variables.Index = value; }
		}

		int sortingIndex;
		public int SortingIndex {
			get { return sortingIndex; }
			set { sortingIndex = value; }
		}

		Callback onDestroy;
		public Callback OnDestroyCallback {
			get { return onDestroy; }
			set { onDestroy = value; }
		}

		GameObject parent;
		RefCounter<ActionVariables> variables;
		public ActionVariables Variables {
			get { return variables.Item; }
			set { variables.Item = value; }
		}

		/// <summary>
		/// Builds fresh ActionVariables for the name and writes the given index into them.
		/// </summary>
		public FreeSpriteAttribute(string name, int index, GameObject parent) {
			Init(name, index, new ActionVariables(name), parent);
		}

		/// <summary>
		/// Takes the index from the supplied variables.
		/// </summary>
		public FreeSpriteAttribute(string name, ActionVariables variables, GameObject parent) {
			Init(name, variables.Index, variables, parent);
		}

		private void Init(string name, int index, ActionVariables variables, GameObject parent) {
			onDestroy = new Callback();
			// The holder is filled first because the Origin and Index setters below go through
			// Variables.
			this.variables = new RefCounter<ActionVariables>();
			this.variables.Item = variables;

			Origin = variables.PositionOrigin;
			this.Index = index;
			this.name = name;
			this.parent = parent;
		}

		public IImageController Create(ObjectModel.ImageInterface image) {
			return Create(image.Create(parent.gameObject));
		}

		/// <summary>
		/// Copies the stored settings onto the controller, then calls SetToBeWeak on the holder of
		/// the shared variables.
		/// </summary>
		public IImageController Create(IImageController im) {
			im.Name = name;
			im.SortingIndex = sortingIndex;
			im.OnDestroyCallback = onDestroy;
			im.Variables = Variables;
			this.variables.SetToBeWeak();
			return im;
		}

		public ICounter Show(ObjectModel.ImageInterface image) {
			return Create(image).FadeIn();
		}

		/// <summary>
		/// Runs the destroy callback; the returned counter is null, so callers get nothing to wait
		/// on.
		/// </summary>
		public ICounter Hide() {
			onDestroy.Call();
			return null;
		}
	}
}
