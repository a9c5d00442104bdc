/*
 * Holds one save-state record made of a list of sounds, a main layer set, a window layer set and a
 * table of local variables. It can be built empty, around two given layer sets, or from a saved
 * XML element, and Write turns it back into a sequence of elements. Copy and Clone differ in
 * depth: Copy shares the other state's sound list and layer sets but copies its variables, while
 * Clone copies every part through the parts' own Clone methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Bravonex.Lib.Xkomachi;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using Bravonex.Scenario;

namespace Bravonex.Record
{
	public class State
	{
		private List<Sound> sounds;
		private LayerSet mainSet;
		private LayerSet windowSet;
		private VarTable localValues;

		/// <summary>
		/// A fresh state starts each layer set with one layer named Utility.MainLayerName, so
		/// lookups for the main layer succeed before any scenario step runs.
		/// </summary>
		public State()
		{
			this.sounds = new List<Sound>();
			this.mainSet = new LayerSet(LayerSet.Type.mainLayerSet);
			this.mainSet.Add(Utility.MainLayerName);
			this.windowSet = new LayerSet(LayerSet.Type.windowLayerSet);
			this.windowSet.Add(Utility.MainLayerName);
			this.localValues = new VarTable();
		}

		public State(LayerSet mainSet, LayerSet windowSet)
		{
			this.sounds = new List<Sound>();
			this.mainSet = mainSet;
			this.windowSet = windowSet;
			this.localValues = new VarTable();
		}

		public State(XElement e)
		{
			this.sounds = e.Elements(typeof(Sound).Name).Select(e1 => new Sound(e1)).ToList();
			var layerSets = e.Elements(typeof(LayerSet).Name)
				.Select(e1 => new LayerSet(e1)).ToArray();
			// Single throws when an element is missing or appears more than once, so a save needs
			// exactly one main set, one window set and one VarTable; any such failure becomes the
			// same generic message. Sound parsing sits outside the try, so its errors pass through
			// unchanged.
			try
			{
				this.mainSet = layerSets.Single(ls => ls.LayerSetType == LayerSet.Type.mainLayerSet);
				this.windowSet = layerSets.Single(ls => ls.LayerSetType == LayerSet.Type.windowLayerSet);
				this.localValues = new VarTable(e.Elements(typeof(VarTable).Name).Single());
			}
			catch
			{
				throw new Exception("This is invalid save data.");
			}
		}

		public LayerSet MainSet { get { return this.mainSet; } }
		public LayerSet WindowSet { get { return this.windowSet; } }
		public List<Sound> Sounds { get { return this.sounds; } }
		public VarTable LocalValues { get { return this.localValues; } }

		/// <summary>
		/// The sound list and layer sets are taken by reference, so later edits through either
		/// state show in both; only the variables are copied, by writing them to XML and loading
		/// that into this table.
		/// </summary>
		public void Copy(State state)
		{
			this.sounds = state.sounds;
			this.mainSet = state.mainSet;
			this.windowSet = state.windowSet;
			this.localValues.Load(state.localValues.ToXML());
		}

		public State Clone()
		{
			// The object initializer runs after the two-set constructor and replaces its empty
			// sound list and new variable table with copies.
			return new State(this.mainSet.Clone(), this.windowSet.Clone())
			{
				sounds = this.sounds.Select(s => s.Clone()).ToList(),
				localValues = this.localValues.Clone(),
			};
		}

		public IEnumerable<XElement> Write()
		{
			// Elements come out as all sounds, then the main set, the window set and the variable
			// table; the XML constructor finds them by element name, not by position.
			var layerSet = new[] { this.mainSet, this.windowSet };
			return this.sounds.Select(sound => sound.Write())
				.Concat(layerSet.Select(ls => ls.Write()))
				.Concat(new[] { this.localValues.ToXML() });
		}
	}
}
