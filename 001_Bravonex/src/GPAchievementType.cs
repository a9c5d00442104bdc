/// <summary>
/// Two achievement kinds, TYPE_STANDARD as 0 and TYPE_INCREMENTAL as 1.
/// </summary>
public enum GPAchievementType {
	
	TYPE_STANDARD = 0,
	TYPE_INCREMENTAL = 1
}
