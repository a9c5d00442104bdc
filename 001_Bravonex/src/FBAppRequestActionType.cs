/// <summary>
/// No explicit values are given, so Send is 0 and Undefined is 3.
/// </summary>
public enum FBAppRequestActionType
{
	Send,
	AskFor,
	Turn,
	Undefined
}
