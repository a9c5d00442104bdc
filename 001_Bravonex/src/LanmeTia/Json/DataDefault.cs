/*
 * Common part of every server reply: whether the call succeeded, the error message when it did not,
 * and the presents the server hands out with any reply. LitJson fills the public fields by name.
 */
namespace LanmeTia.Json
{
    public class DataDefault
    {
        public bool result;
        public string error;
        /// <summary>
        /// Presents newer than the since_id the request sent; null when the reply has none.
        /// </summary>
        public Present[] present;
    }
}
