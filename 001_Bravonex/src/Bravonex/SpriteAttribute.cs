/*
 * Holds a sprite's name, sorting index, destroy callback and ActionVariables until an image
 * controller takes them over. Each instance registers itself with its BravonexLayer on
 * construction. It leaves that layer either when Create hands its settings to a controller or when
 * Hide runs. Origin and Index are stored in the held ActionVariables, not in fields.
 */
using System;
using System.Linq;

using UnityEngine;
using Bravonex.Helper;

namespace Bravonex {
	public class SpriteAttribute : SpriteInterface {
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

		BravonexLayer parent;
		RefCounter<ActionVariables> variables;
		public ActionVariables Variables {
			get { return variables.Item; }
			set { variables.Item = value; }
		}

		/// <summary>
		/// Builds fresh ActionVariables for the name and writes the given index into them.
		/// </summary>
		public SpriteAttribute(string name, int index, BravonexLayer parent) {
			Init(name, index, new ActionVariables(name), parent);
		}

		/// <summary>
		/// Reuses the supplied variables and their index.
		/// </summary>
		public SpriteAttribute(string name, ActionVariables variables, BravonexLayer parent) {
			Init(name, variables.Index, variables, parent);
		}

		private void Init(string name, int index, ActionVariables variables, BravonexLayer parent) {
			onDestroy = new Callback();
			// Filled before the Origin and Index setters run, since they read through Variables.
			this.variables = new RefCounter<ActionVariables>();
			this.variables.Item = variables;

			Origin = variables.PositionOrigin;
			this.Index = index;
			this.name = name;
			this.parent = parent;
			// Registration comes last, after every field is set, so the layer receives a fully
			// initialised sprite.
			parent.AddSprite(this);
		}

		public IImageController Create(ObjectModel.ImageInterface image) {
			return Create(image.Create(parent.gameObject));
		}

		/// <summary>
		/// After the settings move to the controller, the sprite leaves the layer and calls
		/// SetToBeWeak on its variables holder.
		/// </summary>
		public IImageController Create(IImageController im) {
			im.Name = name;
			im.SortingIndex = sortingIndex;
			im.OnDestroyCallback = onDestroy;
			im.Variables = Variables;
			parent.RemoveSprite(this);
			this.variables.SetToBeWeak();
			return im;
		}

		public ICounter Show(ObjectModel.ImageInterface image) {
			return Create(image).FadeIn();
		}

		/// <summary>
		/// Leaves the layer and runs the destroy callback; returns null rather than a counter.
		/// </summary>
		public ICounter Hide() {
			parent.RemoveSprite(this);
			onDestroy.Call();
			return null;
		}
	}
}
