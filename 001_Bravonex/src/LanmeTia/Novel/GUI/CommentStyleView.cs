using System;
using UnityEngine;

namespace LanmeTia.Novel.GUI
{
    /// <summary>
    /// How a comment moves over the novel: across it from right to left, or held at its top or bottom.
    /// </summary>
    public enum CommentTranslation
    {
        Flow,
        Top,
        Bottom,
    }

    public static class CommentTranslationExtensions
    {
        /// <summary>
        /// The comment's style as api_comment_post takes it: "flow", "top" or "bottom".
        /// </summary>
        public static string TranslateToString(this CommentTranslation translation)
        {
            return translation.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// The translation of a style string from the server; an unknown or missing style flows.
        /// </summary>
        public static CommentTranslation ToTranslation(this string style)
        {
            CommentTranslation translation;
            return Enum.TryParse(style, true, out translation) ? translation : CommentTranslation.Flow;
        }
    }

    /// <summary>
    /// The style choice of the comment input panel: a ralviRenButtonSet on this object whose buttons
    /// are the translations in their order.
    /// </summary>
    public class CommentStyleView : MonoBehaviour
    {
        public CommentTranslation Translation()
        {
            return (CommentTranslation)GetComponent<ralviRenButtonSet>().Value;
        }
    }
}
