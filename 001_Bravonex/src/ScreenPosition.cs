/// <summary>
/// Lists nine screen positions forming a three-by-three grid.
/// </summary>
public enum ScreenPosition  {    
	UpperLeft,
	UpperMiddle,
	UpperRight,
	Left,
	Middle,
	Right,
	LowerLeft,
	LowerMiddle,
	LowerRight
}
