/*
 * Starts a cross-fade: the next layer is rendered and set as the main screen's back texture under
 * the cross-fade shader, and each update feeds progress into TransitionTime. When the counter
 * ends, the old layer is destroyed and the next made main.
 */
using System.Xml.Linq;
using UnityEngine;
using Bravonex.Helper;

namespace Bravonex.XML.Transition {
	public class CrossFade: BaseTransition, TransitionInterface {
		public CrossFade( XElement e, NovelManager manager): base( e, manager) {
		}

		public IEventCounter Start( BravonexLayer main, BravonexLayer next) {
			next.Render();
			var screen = this.manager.MainScreen;
			screen.Material.shader	= Shader.Find( "Bravonex/Transition/CrossFade");
			screen.BackTexture		= next.Texture;
			screen.TransitionTime				= 0f;

			return new Helper.UpdateCounter() {
				CallUpdate = ( float t) => {
					screen.TransitionTime = t;
					main.EnableRendering();
					next.EnableRendering();
				} ,
				CallBack = () => {
					main.DestorySelf();
					next.Mainize();
					screen.OnEnd();
				} ,
			};
		}
	}
}
