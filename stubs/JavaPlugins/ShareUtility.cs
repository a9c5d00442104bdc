// Stand-ins for the Java classes jp.co.lanmetia.unity.Utility and ShareUtil: Android's share sheet, kept as the last thing shared (an image goes to a file, as an intent would carry it).
using System.IO;
using UnityEngine;

namespace JavaPlugins
{
    public static class Utility
    {
        /// <summary>The last text share: its text and the two other arguments it came with.</summary>
        public static string[] LastShare;

        public static void startShareIntent(string text, string imagePath, string subject)
        {
            LastShare = new[] { text, imagePath, subject };
            Debug.Log("[share] " + text);
        }
    }

    public static class ShareUtil
    {
        public static string LastText, LastImagePath;

        public static void share(string text, byte[] image)
        {
            Directory.CreateDirectory(Application.temporaryCachePath);
            LastImagePath = Path.Combine(Application.temporaryCachePath, "share.png");
            File.WriteAllBytes(LastImagePath, image);
            LastText = text;
            Debug.Log("[share] " + text + " with " + LastImagePath);
        }
    }
}
