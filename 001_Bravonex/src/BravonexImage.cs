/*
 * Fades images in and out and cross-fades one image into a newly created sibling, returning
 * counters that drive opacity over time. Each fade skips any transition held in the shared
 * transition field and then stores its own counter there. Awake wires imageReady and
 * variablesReady so that onLoad runs once both have been called, and FadeIn is linked to onLoad. A
 * finished FadeOut destroys this image, and a cross-fade then passes this image's name to the
 * replacement.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


using Bravonex;
using Bravonex.Helper;
using ObjectModel;

/// <summary>
/// 合成一つの画像を実現するClassです。下の子供層KotoriLayer, GameObjectに付ける物でKotoriを継承し、<see cref="IImageController"/>をimplementしてください。
/// </summary>
/// <see cref="BravonexLayer"/>
/// <see cref="BravonexBehaviour"/>
/// <see cref="IImageController"/>
/// <see cref="IGraphicController"/>
public class BravonexImage : BravonexImageBase, IImageController, SpriteInterface
{
	/// <summary>
	/// Counter of the fade or transition currently running; the next fade skips it to its end
	/// before starting.
	/// </summary>
	ICounter transition;
	protected Callback onLoad;
	protected Callback imageReady;
	protected Callback variablesReady;

	protected override void VariablesReflesh()
	{
		base.VariablesReflesh();
		variablesReady.Call();
	}

	static int transitionNumber = 0;
	protected static string GetTransitionName()
	{
		// Each call gives a new name; the first call returns "__Transition_1__", the next
		// "__Transition_2__".
		return "__Transition_" + (transitionNumber += 1) + "__";
	}

	public ICounter PlayingTransition
	{
		get { return transition; }
		set { transition = value; }
	}

	public void AddOnLoad(Action action)
	{
		onLoad.AddAction(action);
	}

	/// <summary>
	/// フェードイン、フェードアウトメソッドを使う時に不透明度を変更しています。
	/// </summary>
	/// <returns></returns>
	public ICounter FadeIn()
	{
		var counter = new SyncedCounter();

		// The counter is linked to this image's onLoad and, when a transition is running, to that
		// transition's completion; the old one is skipped so the two do not overlap.
		using( var sync = counter.Sync() )
		{
			AddOnLoad( sync.Add() );
			if( transition != null )
			{
				transition.AddCallBack( sync.Add() );
				transition.Skip();
			}
		}

		// Opacity follows t directly: 0 at the start, 0.25 at t = 0.25, and 1 once the counter
		// ends.
		counter.CallFront = () =>
		{
			if( Graphic != null ) Graphic.FadeOpacity = 0;
			Variables.InvokeUpdateEvent();
		};
		counter.CallUpdate = t =>
		{
			if( Graphic != null ) Graphic.FadeOpacity = (t);
			Variables.InvokeUpdateEvent();
		};
		counter.CallBack = () =>
		{
			if( Graphic != null ) Graphic.FadeOpacity = 1;
		};

		transition = counter;

		transition.AddCallBack( () => transition = null );

		return counter;
	}

	public ICounter FadeOut()
	{
		IEventCounter counter = null;

		if( transition != null )
		{
			var sync_counter = new SyncedCounter();

			using( var sync = sync_counter.Sync() )
			{
				transition.AddCallBack( sync.Add() );
				transition.Skip();
			}

			counter = sync_counter;
		}
		else
		{
			counter = new UpdateCounter();
		}

		counter.CallFront = () =>
		{
			if( Graphic != null ) Graphic.FadeOpacity = 1;
			Variables.InvokeUpdateEvent();
		};
		counter.CallUpdate = t =>
		{
			if( Graphic != null ) Graphic.FadeOpacity = 1 - t;
			Variables.InvokeUpdateEvent();
		};
		counter.CallBack = () =>
		{
			if( Graphic != null ) Graphic.FadeOpacity = 0;
            transition = counter;
			DestorySelf();
		};
        
        transition = counter;


		return counter;
	}

	protected ICounter TransitionBase( IImageController image )
	{
		var counters = new List<ICounter>();

		counters.Add( FadeOut() );
		counters.Add( image.FadeIn() );

		var counter = new SimultaneousCounter();

		// The name is read now because DestorySelf in FadeOut's callback renames this object to
		// "__trashed__" before the combined counter ends.
		var name = Name;

		counter.Counters = counters;
		counter.AddCallBack( () => image.Name = name );

		return counter;
	}

	public virtual ICounter Transition( ImageInterface other )
	{
		var image = new SpriteAttribute(GetTransitionName(), Variables, Parent).Create(other);
		return TransitionBase( image );
	}

	/// <summary>
	/// 画像を表示して、OnLoadでTransitionさせるメソッドです。
	/// </summary>
	/// <param name="model">
	/// 表示画像
	/// </param>
	/// <returns>
	/// Transitionが進行中のCounterをリターンします、完成まで待つ場合、<see cref="ICounter.AddCallBack"/>、<see cref="ICounter"/>を参照してください。
	/// </returns>
	public ICounter Show( ImageInterface model )
	{
		var counter = Transition( model );

		// Once FadeOut has destroyed this image, Unity's overloaded comparison makes this equal
		// null, so the parent is only re-enabled while the image exists.
		counter.AddCallBack( () => { if (this != null) Parent.EnableRendering(); } );

		return counter;
	}

	public ICounter Hide()
	{
		return FadeOut();
	}


	protected override void Awake ()
	{
		base.Awake ();
		onLoad = new Callback();
		imageReady = new Callback();
		variablesReady = new Callback();
		// Whichever of the two callbacks is called second finds the other's Status set and calls
		// onLoad.
		imageReady.AddAction( () => { if( variablesReady.Status ) onLoad.Call(); } );
		variablesReady.AddAction( () => { if( imageReady.Status ) onLoad.Call(); } );
	}

	protected override void OnDestroy ()
	{
		// Releases anything waiting on onLoad, such as a pending FadeIn, when the image is
		// destroyed before it finished loading.
		onLoad.Call();
		base.OnDestroy ();
	}

    Vector2 IImageController.Offset
    {
        set
        {
            base.Offset = value;
        }
    }
    
	Vector2 IImageController.Scale
	{
		set
		{
			base.Scale = value;
		}
	}

	string SpriteInterface.Name
	{
		get
		{
			return Name; 
		}
		set
		{
			Name = value;
		}
	}

	int SpriteInterface.Index
	{ get { return Index; } }

	int SpriteInterface.SortingIndex
	{
		set
		{
			SortingIndex = value;
		}

        get
        {
            return SortingIndex;
        }
	}

	Callback SpriteInterface.OnDestroyCallback
	{
		get
		{
			return OnDestroyCallback;
		}
		set
		{
			OnDestroyCallback = value;
		}
	}
}
