/*
 * Declares a web view component interface together with platform stubs whose methods do nothing.
 * iOSWebViewObject gives every abstract member an empty body, and Dispatcher's share, device token
 * and web view calls have no effect.
 */
using UnityEngine;

namespace DalreVan
{
    /// <summary>
    /// Subclasses must supply positioning, sizing, URL loading and outlink switching.
    /// </summary>
    public abstract class WebViewObject : MonoBehaviour
    {
        protected string identifier;
        
        public abstract void setPositionX(float x);
        public abstract void setPositionY(float y);
        public abstract void setPosition(float x, float y);
        public abstract void setSize(float width, float height);
        public abstract void setURL(string url);
        public abstract void setOutlinkEnabled (bool enabled);
    }
    
    
    public class iOSWebViewObject : WebViewObject{
            
        public iOSWebViewObject(string identifier, string url, WebViewScreenMode mode) {
            
        }
        
        void OnDestroy() {
            
        }
        
        public override void setPositionX(float x) {
            
        }
        
        public override void setPositionY(float y) {
            
        }
        
        public override void setPosition(float x, float y) {
            
        }
        
        public override void setSize(float width, float height) {
            
        }
        
        public override void setURL(string url) {
            
        }
        
        public override void setOutlinkEnabled (bool enabled) {
            
        }
        
    }

	public class Dispatcher
	{
	    public static void shareWithType(ShareType type, string text, byte[] data, int dataLength) {
	        
	    }

	    public static void sendDeviceToken(string url) {
	        
	    }

	    public static WebViewObject showWebView(string identifier, string url, WebViewScreenMode mode) {
	        // Always returns null, so callers of showWebView must handle a missing web view.
	        return null;
	    }
	}

}
