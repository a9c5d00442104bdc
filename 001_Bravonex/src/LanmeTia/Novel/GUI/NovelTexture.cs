using UnityEngine;
using UnityEngine.UI;

namespace LanmeTia.Novel.GUI
{
    /// <summary>
    /// Shows the novel on the UI: the RawImage on this object gets the texture that the novel's main
    /// camera renders into once the novel is set.
    /// </summary>
    public class NovelTexture : MonoBehaviour
    {
        static NovelTexture instance;

        public static NovelTexture Instance
        {
            get { return instance; }
        }

        NovelManager novel;

        public NovelManager Novel
        {
            get { return novel; }
            set
            {
                novel = value;
                GetComponent<RawImage>().texture = novel.CreateTexture();
            }
        }

        void Awake()
        {
            instance = this;
        }
    }
}
