/*
 * Static client for the novel server. Init stores the base URL and the device, novel and version
 * fields. Every public request method copies those fields, adds since_id from PresentManager and
 * its own fields, and passes them to SendPostRequest with an endpoint file name. SendPostRequest
 * form-encodes and posts them through HttpRequest, parses the reply text with LitJson into the
 * requested DataDefault subtype, and lets checkResult route it. On a true result any presents go
 * to PresentManager and the success callback runs; otherwise the error callback gets the server's
 * error text. Four methods wrap their success callback to keep the latest reply in the Cached
 * properties, which ClearCache partly resets.
 */
namespace LanmeTia.Networking
{
    using UnityEngine;
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using LitJson;
    using LanmeTia.Json;

    /// <summary>
    /// Every member is static, so base_url, base_params and the caches are shared by all callers.
    /// Before Init runs, requests go to the built-in base_url with no base fields at all.
    /// </summary>
    public class NovelAPI
    {

        /// <summary>
        /// ベースURL
        /// </summary>
        static string base_url = "http://novel.example/novel/api/";

        /// <summary>
        /// ベース送信パラメータ
        /// </summary>
        static Dictionary<string, string> base_params = new Dictionary<string, string>();

        /// <summary>
        /// APIの通信エラー時に処理を指定していない場合に呼び出されます
        /// </summary>
        public static Action<string> onErrorDefault = message =>
        {
            // Only logs the message, so a caller that passes null for onError gets no other sign
            // of failure unless this field is replaced.
            Debug.LogError(message);
        };

        /// <summary>
        /// プレゼント状況が変わった時に呼び出されます
        /// </summary>
        public static Action<int> AddPoint = p =>
        {
        };

        /// <summary>
        /// になうのIDを渡すとき専用
        /// </summary>
        static int SinceID
        {
            get
            {
                // Read from PresentManager.Instance each time a request is built, so the value
                // sent is whatever that manager holds at call time; the instance must exist before
                // any request method runs.
                return PresentManager.Instance.SinceID;
            }
        }

        /// <summary>
        /// 通信初期化
        /// </summary>
        /// <param name="baseUrl">ベースURL</param>
        /// <param name="deviceID">デバイスID</param>
        /// <param name="novelID">ノベルID</param>
        /// <param name="version">アプリバージョン番号</param>
        public static void Init(string baseUrl, string deviceID, string novelID, int version)
        {
            //ベースURLを指定する
            base_url = baseUrl;

            //端末ID、ノベルID、アプリバージョンを使って通信情報を決めておく
            base_params = new Dictionary<string, string>
            {
                { "secret", deviceID },
                { "novel_id", novelID },
                { "version", version.ToString() },
            };
        }


        /// <summary>
        /// 通信
        /// </summary>
        static void SendPostRequest<T>(string target, Dictionary<string, string> param, Action<T> onSuccess, Action<string> onError) where T : DataDefault
        {
            var form = HttpRequest.EncodeForm(param);

            // A null onError is swapped for onErrorDefault before the handler is built, so both
            // the transport failure path and checkResult always have an error handler to call.
            if (onError == null)
            {
                onError = onErrorDefault;
            }

            // Completion handler given to HttpRequest.Post; parsing, present handling and the
            // caller's onSuccess all run inside it.
            Action<WWW> OnComplete = www=>
            {
                if (www.isDone && string.IsNullOrEmpty ( www.error ) )
                {
                    try
                    {
                        // Parsing throws on malformed JSON or on fields that do not fit T; the
                        // catch below turns that into an onError call with the exception message.
                        var data = JsonMapper.ToObject<T>(www.text);
                        // False means the reply parsed to null or had result false; the raw text
                        // is logged so the server reply can be inspected.
                        if (!checkResult ( data, onSuccess, onError) )
                        {
                            Debug.Log(www.text);
                        }
                    }
                    catch(Exception e)
                    {
                        // The try also wraps checkResult, so an exception thrown by the caller's
                        // onSuccess or by PresentManager lands here and is reported as an error as
                        // well.
                        onError(e.Message);
                        Debug.Log(www.text);
                    }
                }
                else
                {
                    onError(www.error);
                }
            };

            HttpRequest.Post(base_url + target, form, OnComplete );
        }


        static void checkPresent(IEnumerable<Present> presents)
        {
            PresentManager.Instance.SetPresents(presents);
        }
        

        /// <summary>
        /// 通信結果をチェック
        /// </summary>
        static bool checkResult<T>(T data, Action<T> onSuccess, Action<string> onError) where T : DataDefault
        {
            // A null parse result returns false without calling either callback, so the caller
            // hears nothing.
            if ( data == null )
            {
                return false;
            }
            if ( data.result )
            {
                // Presents are handed to PresentManager only on a true result, and before
                // onSuccess runs.
                if (data.present != null)
                {
                    checkPresent(data.present);
                }
                if (onSuccess != null)
                {
                    onSuccess(data);
                }
            }
            else if (onError != null)
            {
                onError(data.error);
            }
            else
            {
                onErrorDefault( data.error );
            }

            // True exactly when the success branch ran.
            return data.result;
        }



        #region 通信系


        /// <summary>
		/// HW情報
		/// </summary>
        public static void SendHardwareInformation(Action<DataDefault> onSuccess = null, Action<string> onError = null)
        {
            // Width and height joined with an x, e.g. 1920 and 1080 become 1920x1080.
            string current_reso = Screen.currentResolution.width + "x" + Screen.currentResolution.height;

            string reso_list = string.Empty;
            // Builds a comma-separated list of all supported resolutions, e.g. 800x600 then
            // 1920x1080 gives 800x600,1920x1080; a comma is added only once the list is non-empty,
            // and no resolutions give an empty string.
            foreach(var res in Screen.resolutions)
            {
                if (!string.IsNullOrEmpty(reso_list))
                {
                    reso_list += ",";
                }
                reso_list += res.width + "x" + res.height;
            }

            // Screen.dpi is truncated toward zero by the cast, so 326.4 is sent as 326.
            string dpi = ((int)Screen.dpi).ToString();

            // A new dictionary copied from base_params, so the shared base fields are never
            // changed. The initializer uses Add, which throws on a duplicate key, so no added key
            // may repeat secret, novel_id or version; the same holds in every request method
            // below.
            var param = new Dictionary<string, string>( base_params )
            {
                { "since_id", SinceID.ToString() },

                { "dpi", dpi },
                { "current_resolution", current_reso },
                { "resolutions", reso_list },
                { "width", Screen.width.ToString() },
                { "height", Screen.height.ToString() },

                { "device_model", SystemInfo.deviceModel },
                { "device_name", SystemInfo.deviceName },
                { "device_type", SystemInfo.deviceType.ToString() },

                { "graphics_device_id", SystemInfo.graphicsDeviceID.ToString() },
                { "graphics_device_name", SystemInfo.graphicsDeviceName },
                { "graphics_device_vendor", SystemInfo.graphicsDeviceVendor },
                { "graphics_device_vendor_id", SystemInfo.graphicsDeviceVendorID.ToString() },
                { "graphics_device_version", SystemInfo.graphicsDeviceVersion },
                { "graphics_memory_size", SystemInfo.graphicsMemorySize.ToString() },

                { "graphics_shader_level", SystemInfo.graphicsShaderLevel.ToString() },
                { "npot_support", SystemInfo.npotSupport.ToString() },
                { "operating_system", SystemInfo.operatingSystem },

                { "processor_count", SystemInfo.processorCount.ToString() },
                { "processor_type", SystemInfo.processorType },
                { "supported_render_target_count", SystemInfo.supportedRenderTargetCount.ToString() },
                { "supports_3d_textures", SystemInfo.supports3DTextures.ToString() },
                { "supports_accelerometer", SystemInfo.supportsAccelerometer.ToString() },
                { "supports_computer_shaders", SystemInfo.supportsComputeShaders.ToString() },
                { "supports_gyroscope", SystemInfo.supportsGyroscope.ToString() },
                { "supports_image_effects", SystemInfo.supportsImageEffects.ToString() },
                { "supports_instancing", SystemInfo.supportsInstancing.ToString() },
                { "supports_location_service", SystemInfo.supportsLocationService.ToString() },
                { "supports_render_textures", SystemInfo.supportsRenderTextures.ToString() },
                { "supports_render_to_cubemap", SystemInfo.supportsRenderToCubemap.ToString() },
                { "supports_shadows", SystemInfo.supportsShadows.ToString() },
                { "supports_stencil", SystemInfo.supportsStencil.ToString() },
                { "supports_vibration", SystemInfo.supportsVibration.ToString() },

                { "system_memory_size", SystemInfo.systemMemorySize.ToString() },
            };

            // The reply is parsed as a plain DataDefault.
            SendPostRequest<DataDefault>("api_hardware.php", param, onSuccess, onError);
        }

        /// <summary>
		/// 通知ID送信
		/// </summary>
        public static void SendNotificationID(string notificationID, Action<DataDefault> onSuccess = null, Action<string> onError = null)
        {
            // The notificationID argument travels under the device_id key, while the deviceID
            // given to Init travels as secret.
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() },
                { "device_id", notificationID }
            };

            // T is inferred from onSuccess, here DataDefault.
            SendPostRequest(
                "api_device_id.php",
                param,
                onSuccess,
                onError
            );
        }

        /// <summary>
		/// データスタート
		/// </summary>
        public static void SendStart(string lang, Action<DataStart> onSuccess, Action<string> onError)
        {
            // os comes from GetOSByString and language is the caller's lang.
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() },
                { "os", GetOSByString() },
				{ "language", lang }
            };

            // The wrapper caches the reply before the caller's callback runs. Because checkResult
            // calls onSuccess only on a true result, a failed start leaves the previous cache as
            // it was.
            Action<DataStart> onSuccessCache = d =>
            {
                CachedDataStart = d;
                if (onSuccess != null)
                {
                    onSuccess(d);
                }
            };

            SendPostRequest(
                "api_start.php",
                param,
                onSuccessCache,
                onError
            );
        }

        /// <summary>
        /// Reloads LanmeTiaSetting on each call. Only the Kindle AndroidType yields kindle; every
        /// other setting, on any platform, yields android.
        /// </summary>
        static string GetOSByString()
        {
			// kindleの場合
			if (LanmeTiaSetting.Load().AndroidType == AndroidType.Kindle)
			{
				return "kindle";
			}
			else
			{
				return "android";
			}
        }

        /// <summary>
		/// 既読
		/// </summary>
        public static void SendRead(string scenarioID, int point, Action<DataDefault> onSuccess, Action<string> onError)
        {
            // point is sent as decimal text next to the scenario_id.
            var param = new Dictionary<string, string>(base_params)
            {
                { "point", point.ToString() },
                { "since_id", SinceID.ToString() },
                { "scenario_id", scenarioID},
            };

            SendPostRequest(
                "api_read.php",
                param,
                onSuccess,
                onError
            );
        }

        /// <summary>
		/// デイリーボーナス受け取り
		/// </summary>
        public static void SendDailyCheck(int gainingPoint, Action<DataDefault> onSuccess, Action<string> onError)
        {
            // gainingPoint is sent under the point key.
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() },
                { "point",  gainingPoint.ToString() }
            };

            SendPostRequest(
                "api_daily_check.php",
                param,
                onSuccess,
                onError
            );
        }

        /// <summary>
		/// UnixTime取得
		/// </summary>
        public static void SendUnixTime(Action<DataDefault> onSuccess, Action<string> onError)
        {
            // Only the base fields and since_id are sent; the reply is typed as DataDefault.
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() }
            };

            SendPostRequest(
                "api_unixtime.php",
                param,
                onSuccess,
                onError
            );
        }

        /// <summary>
		/// 新規登録のボーナス受け取り
		/// </summary>
        public static void SendDailyRegister(int point, Action<DataDefault> onSuccess, Action<string> onError)
        {
            // point is sent as decimal text, as in SendDailyCheck, but to the registration bonus
            // endpoint.
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() },
                { "point",  point.ToString() }
            };

            SendPostRequest(
                "api_daily_register.php",
                param,
                onSuccess,
                onError
            );
        }

        /// <summary>
		/// 復元商品リストゲット
		/// </summary>
        public static void GetRestoreList(Action<DataPurchase> onSuccess, Action<string> onError)
        {
            // The reply is typed DataPurchase like SendPurchaseList, but it is not written to
            // CachedDataPurchase.
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() },
            };

            SendPostRequest(
                "api_persistent_list.php",
                param,
                onSuccess,
                onError
            );
        }

        /// <summary>
		/// 購入情報登録
		/// </summary>
        public static void SendPurchase(string product_id, int restore, string body, string body2, Action<DataDefault> onSuccess, Action<string> onError)
        {
            // restore is sent as its decimal text; body and body2 go unchanged as form fields.
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() },
                { "product_id", product_id },
                { "body", body },
                { "body2", body2 },
                { "restore", restore.ToString() }
            };

            SendPostRequest(
                "api_purchase.php",
                param,
                onSuccess,
                onError
            );
        }

        /// <summary>
		/// 物販リストの取得
		/// </summary>
        public static void SendPurchaseList(Action<DataPurchase> onSuccess, Action<string> onError = null)
        {
            // Unlike GetRestoreList, this also sends os and caches a successful reply in
            // CachedDataPurchase.
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() },
                { "os", GetOSByString() },
            };

            // Same caching wrapper as SendStart, stored only on a true result.
            Action<DataPurchase> onSuccessCache = d =>
            {
                CachedDataPurchase = d;
                if (onSuccess != null)
                {
                    onSuccess(d);
                }
            };

            SendPostRequest(
                "api_purchase_list.php",
                param,
                onSuccessCache,
                onError
            );
        }
        

        /// <summary>
		/// ご意見ご感想を送る
		/// </summary>
        public static void SendContact(string email, string body, Action<DataDefault> onSuccess, Action<string> onError)
        {
            // email and body are forwarded as given, with no checks here.
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() },
                { "email", email },
                { "body", body }
            };

            SendPostRequest(
                "api_contact.php",
                param,
                onSuccess,
                onError
            );
        }

        /// <summary>
		/// プロフィール変更
		/// </summary>
        public static void SendProfile(string icon_file, string player_name, string system_name, Action<DataDefault> onSuccess, Action<string> onError)
        {
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() },
                { "icon_file", icon_file },
                { "player_name", player_name },
                { "system_name", system_name }
            };

            SendPostRequest(
                "api_profile.php",
                param,
                onSuccess,
                onError
            );
        }

        /// <summary>
		/// コンティニュー通信
		/// </summary>
        public static void SendResume(Action<DataDefault> onSuccess = null, Action<string> onError = null)
        {
            // onSuccess and onError both default to null, so a bare call reports failures only
            // through onErrorDefault.
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() }
            };

            SendPostRequest(
                "api_resume.php",
                param,
                onSuccess,
                onError
            );
        }

        /// <summary>
		/// 本要求OKを報告
		/// </summary>
        public static void SendReviewed(Action<DataDefault> onSuccess, Action<string> onError)
        {
            // SendReviewed, SendReviewDenied and SendReviewCanceled send the same fields and
            // differ only in endpoint.
            var param = new Dictionary<string, string>(base_params)
            {
                {"since_id", SinceID.ToString() }
            };

            SendPostRequest(
                "api_reviewed.php",
                param,
                onSuccess,
                onError
            );
        }

        /// <summary>
		/// 本要求拒否を報告
		/// </summary>
        public static void SendReviewDenied(Action<DataDefault> onSuccess, Action<string> onError)
        {
            var param = new Dictionary<string, string>(base_params)
            {
                {"since_id", SinceID.ToString() }
            };

            SendPostRequest(
                "api_review_denied.php",
                param,
                onSuccess,
                onError
            );
        }

        /// <summary>
		/// 本要求無視を報告
		/// </summary>
        public static void SendReviewCanceled(Action<DataDefault> onSuccess, Action<string> onError)
        {
            var param = new Dictionary<string, string>(base_params)
            {
                {"since_id", SinceID.ToString() }
            };

            SendPostRequest(
                "api_review_canceled.php",
                param,
                onSuccess,
                onError
            );
        }

        /// <summary>
		/// メッセージ配信報告
		/// </summary>
        public static void SendMessage(string to_name, string icon_file, string sound_file, string name, string message, Action<DataDefault> onSuccess, Action<string> onError)
        {
            // The five caller strings are each sent under their own key after since_id.
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() },
                { "to_name", to_name},
                { "icon_file", icon_file},
                { "sound_file", sound_file},
                { "name", name},
                { "message", message},
            };

            SendPostRequest(
                "api_message_send.php",
                param,
                onSuccess,
                onError
            );
        }

        /// <summary>
		/// CG/ボイスの閲覧状態
		/// </summary>
        public static void SendCheckGallary(Action<DataSpecial> onSuccess, Action<string> onError)
        {
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() }
            };

            // Caches the reply in CachedDataSpecial before the caller's callback, and only on a
            // true result.
            Action<DataSpecial> onSuccessCache = d =>
            {
                CachedDataSpecial = d;
                if (onSuccess != null)
                {
                    onSuccess(d);
                }
            };

            // T is given explicitly as DataSpecial.
            SendPostRequest<DataSpecial>(
                "api_special.php",
                param,
                onSuccessCache,
                onError
            );
        }

        /// <summary>
		/// タイマー報告
		/// </summary>
        public static void SendTimerSetting(string unixtime, Action<DataDefault> onSuccess, Action<string> onError)
        {
            // unixtime is already a string and is sent as is under the unix key.
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() },
                { "unix", unixtime}
            };

            SendPostRequest(
                "api_timer.php",
                param,
                onSuccess,
                onError
            );
        }

        /// <summary>
		/// プッシュ通知変更
		/// </summary>
        public static void SendPushEnable(bool isEnable, Action<DataDefault> onSuccess, Action<string> onError)
        {
            // The flag is sent as on=1 or on=0.
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() },
                { "on", isEnable ? "1" : "0"}
            };

            SendPostRequest(
                "api_setting.php",
                param,
                onSuccess,
                onError
            );
        }

        /// <summary>
		/// 新規登録
		/// </summary>
        public static void SendRegister(string language, Action<DataRegister> onSuccess, Action<string> onError)
        {
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() },
                { "os", GetOSByString() },
                { "language", language }
            };

            // Caches the reply in CachedDataRegister before the caller's callback, and only on a
            // true result.
            Action<DataRegister> onSuccessCache = d =>
            {
                CachedDataRegister = d;
                if (onSuccess != null)
                {
                    onSuccess(d);
                }
            };

            SendPostRequest<DataRegister>(
                "api_register.php",
                param,
                onSuccessCache,
                onError
            );
        }

        /// <summary>
		/// メッセージの投稿（いいね）
		/// </summary>
        public static void SendComment(string scenario_id, int word_id, string body, string style, Action<DataDefault> onSuccess, Action<string> onError)
        {
            // word_id goes as decimal text; style and body are forwarded unchanged.
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() },
                { "scenario_id", scenario_id },
                { "word_id", word_id.ToString() },
                { "style", style },
                { "body", body }
            };
            
            SendPostRequest(
                "api_comment_post.php",
                param,
                onSuccess,
                onError
            );
        }
        
        /// <summary>
		/// メッセージリストを取得
		/// </summary>
        public static void GetComment(string scenario_id, bool global, Action<DataComment> onSuccess, Action<string> onError)
        {
            // global is sent as 1 or 0, like the push flag.
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() },
                { "scenario_id", scenario_id },
                { "global", global ? "1" : "0" }
            };

            SendPostRequest(
                "api_comment_view.php",
                param,
                onSuccess,
                onError
            );
        }
        
        /// <summary>
		/// メッセージのミュート
		/// </summary>
        public static void MuteComment(int comment_id, Action<DataDefault> onSuccess, Action<string> onError)
        {
            // comment_id is sent as decimal text to the ban endpoint.
            var param = new Dictionary<string, string>(base_params)
            {
                { "since_id", SinceID.ToString() },
                { "comment_id", comment_id.ToString() }
            };

            SendPostRequest(
                "api_comment_ban.php",
                param,
                onSuccess,
                onError
            );
        }
        
        
        /// <summary>
        /// Resets three of the four caches; CachedDataPurchase is left as is and keeps the last
        /// purchase list.
        /// </summary>
        public static void ClearCache()
        {
            CachedDataRegister = null;
            CachedDataSpecial = null;
            CachedDataStart = null;
        }

        #endregion

        #region Property

        /// <summary>
		/// 起動の解析済みデータ
		/// </summary>
		public static DataStart CachedDataStart
		{
			// Null until a SendStart reply succeeds; only NovelAPI can set it.
			get;
			private set;
		}

		/// <summary>
		/// 新規解析済みのデータ
		/// </summary>
		public static DataRegister CachedDataRegister
		{
			// Null until a SendRegister reply succeeds, and null again after ClearCache.
			get;
			private set;
		}

		/// <summary>
		/// CG/ボイス解析済みのデータ
		/// </summary>
		public static DataSpecial CachedDataSpecial
		{
			// Null until a SendCheckGallary reply succeeds, and null again after ClearCache.
			get;
			private set;
		}

        /// <summary>
		/// 物販リスト解析済みのデータ
		/// </summary>
		public static DataPurchase CachedDataPurchase
		{
			// Null until a SendPurchaseList reply succeeds; ClearCache does not reset it.
			get;
			private set;
		}

		#endregion

	}
}
