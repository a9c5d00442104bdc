/*
 * Holds the state shared by the image components: a reference-counted ActionVariables, a sorting
 * index mapped to depth, a position offset and scale factor, a cached graphic component and an
 * on-destroy callback chain. Setting Variables registers this object as its callback target and
 * refreshes it; OnDestroy runs the destroy chain and unregisters again. Awake must run before
 * Variables or OnDestroyCallback are used, since it creates the holders they rely on.
 */
using UnityEngine;
using System;

using Bravonex;
using Bravonex.Helper;

/// <summary>
/// <see cref="BravonexGenericImage"/>、<see cref="BravonexTransitionImage"/>の最小単位の限定値を実現するClassです。
/// </summary>
public class BravonexImageBase : BravonexBehaviour,  ActionVariables.Setter
{
	RefCounter<ActionVariables> variables;
	
	int sortingIndex;

	Vector2 offset;
	Vector2 scale;

	bool freezed;

	public bool Freezed
	{
		get{ return freezed; }
	}

	Callback onDestroy;

	IGraphicController graphic;

	public IGraphicController Graphic
	{
		get
		{
			if( graphic == null ) graphic = this.GetComponent<BravonexGraphic>();

			// Returns null once the component is destroyed, using Unity's overloaded null
			// comparison.
			return null == this || graphic == null ? null : graphic;
		}
	}

	public virtual void DestorySelf()
	{
		if( this != null )
		{
			name = "__trashed__";
			freezed = true;
			Destroy(gameObject);
		}
	}

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}


	public int Index
	{
		get
		{
			return null == Variables ? 0 : Variables.Index;
		}
	}

	/// <summary>
	/// 画像の表示前後関係値を指定値に変更します。
	/// </summary>
	public int SortingIndex
	{
		set
		{
			sortingIndex = value;
			// Depth is a thousandth of a unit per index, negated: index 5 puts the object at z =
			// -0.005.
			transform.AssignZ(sortingIndex * -1e-3f);
		}
		get
		{
			return sortingIndex;
		}
	}




	public Vector2 Offset
	{
		set
		{
			offset = value;
		}
	}

	public Vector2 Scale
	{
		get
		{
			return scale;
		}
		set
		{
			scale = value;
		}
	}


	public virtual ActionVariables Variables
	{
		get
		{
			return variables.Item;
		}
		set
		{
			variables.Item = value;
			Variables.SetCallback( this );
			VariablesReflesh();
		}
	}

	protected virtual void VariablesReflesh()
	{
		Variables.Reflesh();
	}

	public BravonexLayer Parent
	{ get { return transform.parent == null ? null : transform.parent.GetComponent<BravonexLayer>(); } }

	public Callback OnDestroyCallback
	{
		set
		{
			if( onDestroy != null )
			{
				// After Awake onDestroy is never null, so a new callback is chained onto it rather
				// than replacing it.
				onDestroy.AddAction( () => value.Call() );
			}
			else
			{
				onDestroy = value;
			}
		}
		get
		{
			return onDestroy;
		}
	}

	public int Identifier { get { return GetInstanceID(); } }
    
	public virtual bool SetPosition( Vector2 pos )
	{
		transform.AssignPosition( pos + offset );
		return false;
	}

	public virtual bool SetScale( Vector2 size )
	{
		// Component-wise product; with the default scale of one the size is used as is, and size
		// (2, 3) with scale (0.5, 1) gives (1, 3).
		transform.AssignScale( Vector2.Scale( size, scale ) );
		return false;
	}

	/// <summary>
	/// 色を設定します
	/// </summary>
	public virtual bool SetColor( Color col )
	{
		Graphic.Color = col;
		return false;
	}

	/// <summary>
	/// 表示インデックスを設定します。
	/// </summary>
	public virtual bool SetIndex( int index )
	{
		Graphic.Index = index;
		return false;
	}


	public virtual void OnVariablesUpdate()
	{
		var parent = Parent;
		if( parent != null ) parent.EnableRendering();
	}

	protected virtual void Awake()
	{
		scale = Vector2.one;
		variables = new RefCounter<ActionVariables>();
		onDestroy = new Callback();
	}

	protected virtual void OnDestroy()
	{
		onDestroy.Call();

		if( Variables != null )
		{
			Variables.RemoveCallback( this );
		}
		variables.Item = null;
	}

}
