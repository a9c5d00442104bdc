/// <summary>
/// Collection scope codes, GLOBAL as 0 and FRIENDS as 1.
/// </summary>
public enum GPCollectionType {
	GLOBAL = 0,
	FRIENDS = 1
}
