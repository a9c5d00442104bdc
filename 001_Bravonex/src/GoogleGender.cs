/// <summary>
/// Gender codes; Unknown is 0, the default value, then Male 1 and Female 2.
/// </summary>
public enum GoogleGender {
	
	Unknown = 0,
	
	Male = 1,
	
	Female = 2	
	
}
