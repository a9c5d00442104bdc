/*
 * Reply of api_special; no field beyond the common ones is read.
 */
namespace LanmeTia.Json
{
    public class DataSpecial : DataDefault
    {
    }
}
