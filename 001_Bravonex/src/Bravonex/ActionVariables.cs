/*
 * Holds a named base position, scale, color and index, plus named modifier layers, and pushes the
 * combined values to registered setters. Each Add* call registers a named layer and returns an
 * action; that action writes the layer's value and re-runs the matching Set* method. Set* combines
 * the base value with every layer: it adds positions, scales component by component and multiplies
 * colors. It then offers the result to setters in the order they were added, stopping at the first
 * that returns true, and finally notifies every setter. Reflesh pushes all four values in a fixed
 * order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Bravonex
{
	namespace Helper
	{
		public class ActionVariables : RefItem
		{
			//Members
			private string name;
			private Vector2 positionInit;
			private Vector2 scaleInit;
			private Color colorInit;
			private int index;

			//Events
			private Callback onFree;

			//Call backs
			private class Container<Type>
			{
				public Type value;
			}
			/// <summary>
			/// Layers keyed by name. The action returned by an Add* method captures its container,
			/// so calling it changes the stored value in place.
			/// </summary>
			private Dictionary<string, Container<Vector2>> positions;
			private Dictionary<string, Container<Vector2>> scales;
			private Dictionary<string, Container<Color>> colors;
			private List<Setter> setters;

			//Methods
			public static string DefaultName = "__default__";
			public ActionVariables(string name)
			{
				this.name = name;
				positionInit = Vector2.zero;
				scaleInit = Vector2.one;
				colorInit = Color.white;
				index = 0;

				onFree = new Callback();

				positions = new Dictionary<string, Container<Vector2>>();
				scales = new Dictionary<string, Container<Vector2>>();
				colors = new Dictionary<string, Container<Color>>();
				setters = new List<Setter>();
			}

			public string Name
			{
				get
				{
					return name;
				}
			}

			public int RefCount { get; set; }
			public void OnFree()
			{
				onFree.Call();
			}

			public void AddOnFree(Action action)
			{
				onFree.AddAction(action);
			}

			public Vector2 PositionOrigin
			{
				get
				{
					return positionInit;
				}
				set
				{
					positionInit = value;
				}
			}
			public Vector2 ScaleOrigin
			{
				get
				{
					return scaleInit;
				}
				set
				{
					scaleInit = value;
				}
			}
			public Color ColorOrigin
			{
				get
				{
					return colorInit;
				}
				set
				{
					colorInit = value;
				}
			}
			public int Index
			{
				get
				{
					return index;
				}
				set
				{
					index = value;
				}
			}

			public void SetCallback(Setter setter)
			{
				setters.Add(setter);
			}

			/// <summary>
			/// Matches by Identifier, not by instance, so every setter sharing that identifier is
			/// removed, including duplicates.
			/// </summary>
			public void RemoveCallback(Setter setter)
			{
				var id = setter.Identifier;
				setters.RemoveAll((vs)=> {
					return vs.Identifier == id;
				});
			}

			/// <summary>
			/// Example: base (1,0) with layers (2,3) and (0,-1) gives (3,2). Later setters are
			/// skipped once one returns true, but InvokeUpdateEvent still notifies all of them.
			/// </summary>
			public void SetPosition()
			{
				Vector2 pos = positionInit;
				foreach (var m in positions.Values)
				{
					pos += m.value;
				}
				foreach (var setter in setters)
				{
					if (setter.SetPosition(pos))
					{
						break;
					}
				}
				InvokeUpdateEvent();
			}
			/// <summary>
			/// Layers multiply component-wise. Example: base (2,2) with layer (0.5,3) gives (1,6).
			/// A new layer starts at (1,1), so it changes nothing until it is set.
			/// </summary>
			public void SetScale()
			{
				Vector2 size = scaleInit;
				foreach (var m in scales.Values)
				{
					size = Vector2.Scale(size, m.value);
				}
				foreach (var setter in setters)
				{
					if (setter.SetScale(size))
					{
						break;
					}
				}
				InvokeUpdateEvent();
			}
			/// <summary>
			/// Color multiplication is per channel, alpha included. White, the default for a new
			/// layer, leaves the color unchanged.
			/// </summary>
			public void SetColor()
			{
				Color color = colorInit;
				foreach (var m in colors.Values)
				{
					color *= m.value;
				}
				foreach (var setter in setters)
				{
					if (setter.SetColor(color))
					{
						break;
					}
				}
				InvokeUpdateEvent();
			}
			public void SetIndex()
			{
				foreach (var setter in setters)
				{
					if (setter.SetIndex(index))
					{
						break;
					}
				}
				InvokeUpdateEvent();
			}
			public void Reflesh()
			{
				SetPosition();
				SetScale();
				SetColor();
				SetIndex();
			}
			public void InvokeUpdateEvent()
			{
				foreach (var setter in setters)
				{
					setter.OnVariablesUpdate();
				}
			}

			/// <summary>
			/// A null name falls back to DefaultName. Reusing a name moves the old value into a
			/// fresh container. An action returned earlier for that name still points at the
			/// removed container, so it no longer affects the result. A new layer starts at zero,
			/// which leaves the sum unchanged.
			/// </summary>
			public Action<Vector2> AddPosition(string name, out Vector2 value)
			{
				name = name ?? DefaultName;
				Container<Vector2> container = null;
				if (positions.TryGetValue(name, out container))
				{
					value = container.value;
					positions.Remove(name);
				}
				else
				{
					value = Vector2.zero;
				}
				container = new Container<Vector2>();
				container.value = value;
				positions.Add(name, container);

				return (Vector2 val) =>
				{
					container.value = val;
					SetPosition();
				};
			}
			public Action<Vector2> AddScale(string name, out Vector2 value)
			{
				name = name ?? DefaultName;
				Container<Vector2> container = null;
				if (scales.TryGetValue(name, out container))
				{
					value = container.value;
					scales.Remove(name);
				}
				else
				{
					value = Vector2.one;
				}
				container = new Container<Vector2>();
				container.value = value;
				scales.Add(name, container);

				return (Vector2 val) =>
				{
					container.value = val;
					SetScale();
				};
			}
			public Action<Color> AddBlend(string name, out Color value)
			{
				name = name ?? DefaultName;
				Container<Color> container = null;
				if (colors.TryGetValue(name, out container))
				{
					value = container.value;
					colors.Remove(name);
				}
				else
				{
					value = Color.white;
				}
				container = new Container<Color>();
				container.value = value;
				colors.Add(name, container);

				return (Color val) =>
				{
					container.value = val;
					SetColor();
				};
			}
			/// <summary>
			/// Shares the colors dictionary with AddBlend. Reusing a name created by AddBlend keeps
			/// only its alpha and resets RGB to white. The returned action changes only alpha.
			/// </summary>
			public Action<float> AddAlpha(string name, out float value)
			{
				name = name ?? DefaultName;
				Container<Color> container = null;
				if (colors.TryGetValue(name, out container))
				{
					value = container.value.a;
					colors.Remove(name);
				}
				else
				{
					value = 1;
				}
				container = new Container<Color>();
				Color v = Color.white;
				v.a = value;
				container.value = v;
				colors.Add(name, container);

				return (float val) =>
				{
					container.value.a = val;
					SetColor();
				};
			}

			//Interfaces

			// Setter
			public interface Setter
			{
				/// <summary>
				/// Each Set* returns true when this setter handled the value; returning true stops
				/// the value from reaching the setters after it.
				/// </summary>
				int Identifier { get; }
				bool SetPosition(Vector2 pos);
				bool SetScale(Vector2 size);
				bool SetColor(Color col);
				bool SetIndex(int index);
				void OnVariablesUpdate();
			}
		}
	}
}
