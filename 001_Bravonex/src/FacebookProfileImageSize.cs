/// <summary>
/// Defines the different sizes of profile pictures available on Facebook.
/// Based on http://developers.facebook.com/docs/reference/api/picture/
/// </summary>
public enum FacebookProfileImageSize
{
	/// <summary>
	/// Lowercase members that take implicit values 0 to 3 in the order listed.
	/// </summary>
	large,
	normal,
	small,
	square
}
