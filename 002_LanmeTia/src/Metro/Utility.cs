/*
 * Only HMACSHA256 does real work here, returning a lowercase hex HMAC-SHA256 digest. Other members
 * return at once: channel URI and purchase requests report failure synchronously through onError,
 * product lookups give an empty list or false, and toast and share calls do nothing.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;


namespace LanmeTia.Metro
{
    public struct ShareData
    {
        public string Description;

        public string Title;

        public string Text;

        public string Url;
    }

    public static class Utility
    {


        static ShareData _shareData;



        /// <summary>
        /// トーストの表示
        /// </summary>
        /// <param name="title">表示する際のタイトル</param>
        /// <param name="message">表示するメッセージの本文</param>
        /// <param name="icon">表示するアイコンの相対パス</param>
        public static void ShowToast(string title, string message, string icon = null)
        {
        }
 
        /// <summary>
        /// HMACSHA256ハッシュ値の計算
        /// </summary>
        /// <param name="planeStr">ハッシュ化する平文</param>
        /// <param name="key">ハッシュ化に使用するキー</param>
        public static string HMACSHA256(string planeStr, string key)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            // Both text and key are encoded as UTF-8, so the digest matches any peer that hashes
            // the same UTF-8 bytes.
            byte[] planeBytes = encoding.GetBytes(planeStr);
            byte[] keyBytes = encoding.GetBytes(key);

            HMACSHA256 hmac = new HMACSHA256(keyBytes);
            // HMAC-SHA256 always yields 32 bytes, which become 64 hex characters below.
            byte[] hashBytes = hmac.ComputeHash(planeBytes);

            string hashHex = "";
            foreach (byte b in hashBytes)
            {
                // Each byte becomes two lowercase hex digits, e.g. 10 gives "0a" and 255 gives
                // "ff"; the 0 alignment has no effect.
                hashHex += string.Format("{0,0:x2}", b);
            }

            return hashHex;
        }

        public static void GetChannelUriAsync(Action<string> onComplete,Action<Exception> onError)
        {
            // onComplete is never called; the error arrives before this method returns.
            onError(new NotImplementedException());
        }


        public static void RequestPurchase(string item, Action<string> onComplete, Action<string> onError)
        {
            onError("Billing is not supported.");
        }

        public static IEnumerable<LUProduct> GetProductList()
        {
            return new List<LUProduct>();
        }

        public static void GetProductList(Action<IEnumerable<LUProduct>> onComplete)
        {
            // The callback runs synchronously with an empty list.
            onComplete(new List<LUProduct>());
        }


        public static bool IsActiveProduct(string productId)
        {
            return false;
        }

        /// <summary>
        /// シェアチャーム登録
        /// </summary>
        /// <param name="shareData"></param>
        public static void RegisterForShare(ShareData shareData)
        {
        }

    }

}
