/*
 * Reply of api_register: the forced-update flag with its store URL, whether this is the first
 * registration, the server's language for the user and the server time in Unix seconds.
 */
namespace LanmeTia.Json
{
    public class DataRegister : DataDefault
    {
        public bool update;
        public bool first;
        public string language;
        public string store;
        public int unixtime;
    }
}
