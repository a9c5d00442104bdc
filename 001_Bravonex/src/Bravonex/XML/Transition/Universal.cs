/*
 * Runs a rule-image transition whose rule texture comes from an asset factory built once per
 * instance from the rule attribute. Reserve starts the download ahead and Load creates an
 * instance. Start sets the shader, smoothness and back texture, then registers one pending slot on
 * the counter that the texture's load callback completes after binding it as _RuleTex. The
 * finishing callback ends the transition as the others do.
 */
using System.Xml.Linq;
using UnityEngine;
using Bravonex.Lib;
using Bravonex.Lib.Asset;
using Bravonex.Helper;

namespace Bravonex.XML.Transition {
	public class Universal: BaseTransition, TransitionInterface {
		/// <summary>
		/// Shared by all instances and looked up only on the first Start.
		/// </summary>
		private static Shader shader;

		private string		ruleImage;
		private float		smoothness;
		private AssetFactory<Texture2D> factory;

		public Universal( XElement e, NovelManager manager): base( e, manager) {
			this.ruleImage	= e.AttributeNNString( "rule");
			this.smoothness	= e.AttributeFloat( "smoothness", 0f);
			factory			= BravonexAssetCache.Instance.CreateFactoryByStorategy( Bravonex.Asset.CreateTexture.New( manager.RemoteRoot, ruleImage));
		}

		private static Shader GetShader() {
			if( shader == null) {
				shader	= Shader.Find( "Bravonex/Transition/Universal");
			}
			return shader;
		}

		public IEventCounter Start( BravonexLayer main, BravonexLayer next) {
			next.Render();
			var screen = this.manager.MainScreen;
			screen.Material.shader	= GetShader();
			screen.Material.SetFloat( "_Smoothness",	this.smoothness);
			screen.BackTexture		= next.Texture;
			screen.TransitionTime				= 0f;

			var counter = new Helper.SyncedCounter();
			var instance = factory.Create();
			using( var sync = counter.Sync()) {
				var onDownloadFinish = sync.Add();
				instance.AddLoadCallback( ( Texture2D tex) => {
					tex.filterMode	= FilterMode.Bilinear;
					screen.Material.SetTexture( "_RuleTex", tex);
					onDownloadFinish.Call();
				});
			}

			counter.CallUpdate = ( float t) => {
				screen.TransitionTime = t;
				main.EnableRendering();
				next.EnableRendering();
			};
			counter.CallBack = () => {
				// Referencing the instance here keeps it from being collected before the
				// transition ends.
				System.GC.KeepAlive( instance);
				main.DestorySelf();
				next.Mainize();
				screen.OnEnd();
			};

			return counter;
		}

		public override void Reserve() {
			this.factory.Download( false, null, null);
		}

		public override void Load() {
			this.factory.Create();
		}
	}
}
