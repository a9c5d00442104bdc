/*
 * Runs a blur transition in the same order as the other transitions: render the next layer, set
 * the shader from curve, pivot and main texture size, advance TransitionTime, then destroy the old
 * layer and make the next main. Updates only set the time.
 */
using System.Xml.Linq;
using UnityEngine;
using Bravonex.Helper;

namespace Bravonex.XML.Transition {
	public class NNBlur: BaseTransition, TransitionInterface {

		private float	pivotX;
		private float	pivotY;
		private float	curve;

		public NNBlur( XElement e, NovelManager manager): base( e, manager) {
			pivotX	=  e.AttributeFloat( "pivotx", 0f);
			// The y pivot is flipped: pivoty 0.25 becomes 0.75, and the default 0 becomes 1.
			pivotY	= 1f - e.AttributeFloat( "pivoty", 0f)	;
			curve	=  e.AttributeFloat( "curve", 8f);
		}

		public IEventCounter Start( BravonexLayer main, BravonexLayer next) {
			next.Render();
			var screen = this.manager.MainScreen;
			screen.Material.shader	= Shader.Find( "Bravonex/Transition/NNBlur");
			screen.Material.SetFloat( "_Curve", this.curve);
			screen.Material.SetVector( "_Size", main.Texture.Size());
			screen.Material.SetVector( "_Pivot", new Vector4( this.pivotX, this.pivotY));
			screen.BackTexture		= next.Texture;
			screen.TransitionTime				= 0f;

			return new Helper.UpdateCounter() {
				CallUpdate = ( float t) => {
					screen.TransitionTime = t;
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
