/*
 * Holds the four edge coordinates of a rectangle, as filled by RectTransformExtentions.Edges.
 */
using UnityEngine;

public class Positions
{
	
	public float top;
	
	public float bottom;
	
	public float left;
	
	public float right;
	
}
