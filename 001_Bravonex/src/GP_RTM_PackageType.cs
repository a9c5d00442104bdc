/// <summary>
/// Same values, 0 and 1, as GP_RTM_MessageType, but with upper-case names.
/// </summary>
public enum GP_RTM_PackageType {
	
	RELIABLE 	= 0,
	UNRELIABLE	= 1
}
