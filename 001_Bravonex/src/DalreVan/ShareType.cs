/*
 * Lists four social services used as share targets.
 */
namespace DalreVan
{
	public enum ShareType
	{
		Facebook,
		Twitter,
		SinaWeibo,
		TencentWeibo
	}
}
