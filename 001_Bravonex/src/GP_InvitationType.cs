/// <summary>
/// Two invitation kinds, INVITATION_TYPE_REAL_TIME as 0 and INVITATION_TYPE_TURN_BASED as 1.
/// </summary>
public enum GP_InvitationType {
	
	INVITATION_TYPE_REAL_TIME 	= 0,
	INVITATION_TYPE_TURN_BASED	= 1
}
