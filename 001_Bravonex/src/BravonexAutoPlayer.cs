/*
 * Runs a timed, one-shot job. While enabled, Update sets the callback's Status to whether more
 * than duration seconds of real time have passed since the component was last switched on. It is
 * enabled only while two flags are both true: the logical one (set by _Start, cleared by Cancel or
 * after the finish action) and the system one (set by Play, cleared by Stop).
 */
using System;
using UnityEngine;
using Bravonex.Helper;

public class BravonexAutoPlayer : BravonexBehaviour
{
	public float duration = 0.0f;
	float time;
	Callback callback;

	bool logicalEnabled;
	
	bool LogicalEnabled
	{
		set
		{
			logicalEnabled = value;
			Enabled = logicalEnabled && systemEnabled;
		}
	}

	bool systemEnabled;
	public bool SystemEnabled
	{
		get{ return systemEnabled;}
		private set
		{
			systemEnabled = value;
			Enabled = logicalEnabled && systemEnabled;
		}
	}
	
	bool Enabled
	{
		set
		{
			// The start time is reset only on an off-to-on change, so resuming after Stop counts
			// from zero again.
			if(!enabled && value)
			{
				time = Time.realtimeSinceStartup;
			}
			
			enabled = value;
		}
	}
	
	public void _Start(Action onFinish)
	{
		callback = new Callback();
		callback.AddAction(()=>
		{
			onFinish.Call();
			LogicalEnabled = false;
		});
		
		LogicalEnabled = true;
	}
	
	public void Cancel()
	{
		LogicalEnabled = false;
	}
	
	public void Play()
	{
		SystemEnabled = true;
	}
	
	public void Stop()
	{
		SystemEnabled = false;
	}
	
	void Awake()
	{
		enabled = false;
		logicalEnabled = false;
		systemEnabled = false;
	}
	
	void Update()
	{
		callback.Status = Time.realtimeSinceStartup - time > duration;
	}
}
