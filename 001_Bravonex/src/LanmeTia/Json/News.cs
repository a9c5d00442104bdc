/*
 * One news entry of api_start; published is in Unix seconds (UTC) and icon_link is an image URL.
 */
namespace LanmeTia.Json
{
    public class News
    {
        public string name;
        public string message;
        public string icon_link;
        public long published;
    }
}
