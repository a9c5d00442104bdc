/// <summary>
/// Lists one success result and four failure results for a post attempt.
/// </summary>
public enum InstagramPostResult  {
	RESULT_OK,
	NO_APPLICATION_INSTALLED,
	USER_CANCELLED,
	SYSTEM_VERSION_ERROR,
	INTERNAL_EXCEPTION
}
