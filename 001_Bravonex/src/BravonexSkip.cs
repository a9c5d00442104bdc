/*
 * Calls the skip action every frame while enabled, and starts out disabled.
 */
using UnityEngine;
using System;
using Bravonex.Helper;

public class BravonexSkip : MonoBehaviour
{
	public Action skip;
	
	void Awake()
	{
		enabled = false;
	}
	
	void Update()
	{
		skip.Call();
	}
}
