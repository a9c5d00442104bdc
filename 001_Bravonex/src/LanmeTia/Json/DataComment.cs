/*
 * Reply of api_comment_view: the comments of one scenario.
 */
namespace LanmeTia.Json
{
    public class DataComment : DataDefault
    {
        public Comment[] comment;
    }
}
