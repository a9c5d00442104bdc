/*
 * Shares text, or text with image bytes, through Android by calling static methods on Java helper
 * classes.
 */
using UnityEngine;

/// <summary>
/// Share機能
/// </summary>
public class LanmeTiaShare {
    /// <summary>
    /// テキストをシェア
    /// </summary>
    /// <param name="text"></param>
    /// <param name="type">シェア先のSNS:Android端末では使用しない</param>
    public static void ShareText(string text, DalreVan.ShareType type = DalreVan.ShareType.Facebook) {

        using (AndroidJavaClass cls = new AndroidJavaClass("jp.co.lanmetia.unity.Utility"))
        {
            // The share type is ignored; the call always passes the text with null and an empty
            // string as its other two arguments.
            cls.CallStatic("startShareIntent", text, null, string.Empty);
        }
    }
    
    /// <summary>
    /// 画像をシェア
    /// </summary>
    /// <param name="text"></param>
    /// <param name="image"></param>
    /// <param name="isTwitter">使用しない</param>
    public static void ShareImage(string text, byte[] image, bool isTwitter) {
        // isTwitter is ignored; the using block disposes the Java class reference after the call.
        using (var actClass = new AndroidJavaClass("jp.co.lanmetia.unity.ShareUtil"))
        {
            actClass.CallStatic("share", text, image);
        }
    }
}
