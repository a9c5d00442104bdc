/*
 * Shares Text through LanmeTiaShare, with Image when it has bytes; nothing is sent when Text is
 * null or empty.
 */
using UnityEngine;

    public class ShareItem : MonoBehaviour
    {
        public string Text;

        public byte[] Image;
        public bool IsTwitter;


        public void SendShare()
        {
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            if (Image != null && Image.Length > 0)
            {
                LanmeTiaShare.ShareImage(Text, Image, IsTwitter);
            }
            else
            {
                // IsTwitter only affects image shares; text-only shares use the Facebook share
                // type.
                LanmeTiaShare.ShareText(Text, DalreVan.ShareType.Facebook);
            }

        }
    }
