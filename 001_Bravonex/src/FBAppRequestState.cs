/// <summary>
/// Two request states, Pending as 0 and Deleted as 1, in declaration order.
/// </summary>
public enum FBAppRequestState
{
	Pending,
	Deleted
}
