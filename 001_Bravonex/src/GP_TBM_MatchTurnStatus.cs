/// <summary>
/// Turn statuses with implicit values, from invited 0 through complete 3.
/// </summary>
public enum GP_TBM_MatchTurnStatus {
	
	MATCH_TURN_STATUS_INVITED,
	MATCH_TURN_STATUS_MY_TURN,
	MATCH_TURN_STATUS_THEIR_TURN,
	MATCH_TURN_STATUS_COMPLETE	
	
}
