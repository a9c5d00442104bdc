/*
 * Reply of api_start: the forced-update flag, the safe-mode flag that hides the offer wall, and the
 * news list.
 */
namespace LanmeTia.Json
{
    public class DataStart : DataDefault
    {
        public bool update;
        public bool safe_mode;
        public News[] news;
    }
}
