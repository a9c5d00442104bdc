/*
 * One comment of api_comment_view: its id (for api_comment_ban), the word it belongs to, its
 * text and its style (how CommentPanel moves it).
 */
namespace LanmeTia.Json
{
    public class Comment
    {
        public int comment_id;
        public int word_id;
        public string body;
        public string style;
    }
}
