/*
 * Lists two web view display modes: full screen or view.
 */
namespace DalreVan
{
	public enum WebViewScreenMode
	{
		FullScreen,
		View
	}
}
