using System.Collections.Generic;
using LanmeTia.Json;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

namespace LanmeTia.Novel.GUI
{
    /// <summary>
    /// Shows the comments of the current line over the novel. The comments handed in wait and come out
    /// one every interval seconds as a text made from commentPrefab: a "flow" comment crosses the panel
    /// from right to left on the next of its rows, a "top" or "bottom" one stays at that edge; each is
    /// gone after duration seconds.
    /// </summary>
    public class CommentPanel : MonoBehaviour
    {
        [SerializeField]
        GameObject commentPrefab;

        [SerializeField]
        float interval = 1f;

        [SerializeField]
        float duration = 4f;

        readonly Queue<Comment> waiting = new Queue<Comment>();
        readonly List<Shown> shown = new List<Shown>();
        float untilNext;
        int row;

        class Shown
        {
            public RectTransform rect;
            public CommentTranslation translation;
            public float age;
        }

        /// <summary>
        /// Replaces the comments still waiting with these; comments already out stay until their time.
        /// </summary>
        public void SetWaitingComments(Comment[] comments)
        {
            waiting.Clear();
            foreach (var comment in comments)
            {
                waiting.Enqueue(comment);
            }
        }

        /// <summary>
        /// Drops the waiting comments and removes those out.
        /// </summary>
        public void Clean()
        {
            waiting.Clear();
            foreach (var s in shown)
            {
                Destroy(s.rect.gameObject);
            }
            shown.Clear();
        }

        void Update()
        {
            untilNext -= Time.deltaTime;
            if (untilNext <= 0 && waiting.Count > 0)
            {
                Show(waiting.Dequeue());
                untilNext = interval;
            }

            var size = GetComponent<RectTransform>().rect.size;
            foreach (var s in shown.ToArray())
            {
                s.age += Time.deltaTime;
                if (s.age >= duration)
                {
                    Destroy(s.rect.gameObject);
                    shown.Remove(s);
                }
                else if (s.translation == CommentTranslation.Flow)
                {
                    var width = size.x + s.rect.sizeDelta.x;
                    s.rect.anchoredPosition = new Vector2(width / 2 - width * s.age / duration, s.rect.anchoredPosition.y);
                }
            }
        }

        void Show(Comment comment)
        {
            var obj = ralviRenTools.AddChild(gameObject, commentPrefab);
            var text = obj.GetComponent<Text>();
            text.text = comment.body;
            var rect = obj.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(text.preferredWidth, rect.sizeDelta.y);

            var height = GetComponent<RectTransform>().rect.height;
            var lineHeight = rect.sizeDelta.y;
            var translation = comment.style.ToTranslation();
            float y;
            if (translation == CommentTranslation.Top)
            {
                y = height / 2 - lineHeight / 2;
            }
            else if (translation == CommentTranslation.Bottom)
            {
                y = lineHeight / 2 - height / 2;
            }
            else
            {
                // Flowing comments take the rows between the top and bottom ones in turn.
                var rows = Mathf.Max(1, (int)(height / lineHeight) - 2);
                y = height / 2 - lineHeight * (1.5f + row % rows);
                row++;
            }
            rect.anchoredPosition = new Vector2(0, y);
            shown.Add(new Shown { rect = rect, translation = translation });
        }
    }
}
