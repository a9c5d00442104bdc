/*
 * One present from the server: its id orders presents for since_id, and point is the life it gives.
 */
namespace LanmeTia.Json
{
    public class Present
    {
        public int id;
        public int point;
    }
}
