/*
 * Places an inline image, named by a key attribute, in scenario text, with the alt attribute as
 * its text. Reserve, Load and the step's CreatePlay each look the key up in the constant table and
 * build the image through ImageFactory again, so they share no image object. Reserve prepares the
 * image ahead, Load loads it only while playing, and playback streams it as one image message
 * lasting the manager's MessageDuration.
 */
using System.Xml.Linq;
using UnityEngine;
using Bravonex.Helper;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario {
	public class Img: XAssetContent, XWordComponent {
		private NovelManager manager;
		private Bravonex.Class.ConstantValueTable table;
		private string		key;
		private string		alt;
		private float		width;
		private float		height;

		public Img( XElement e, NovelManager manager, Bravonex.Class.ConstantValueTable table) {
			this.manager	= manager;
			this.table		= table;
			this.key		= e.AttributeNNStrictString( "key");
			this.alt		= e.AttributeString( "alt", string.Empty);
			// Width and height are parsed as integers and only then widened to float.
			this.width		= e.AttributeInt( "width");
			this.height		= e.AttributeInt( "height");
		}

		public class StepContent: ITextStepContent {
			private Img img;

			public StepContent( Img img) {
				this.img = img;
			}

			public string Speaker {
				get {
					return null;
				}
			}

			public string Text {
				get {
					// The alt text, empty when absent, is what a parent span joins into its own
					// text in place of the image.
					return img.alt;
				}
			}

			public bool ForwardWrapper() {
				return true;
			}

			public bool BackwardWrapper() {
				return true;
			}

			public System.Collections.Generic.IEnumerable<Helper.ActionBehaviour> CreatePlay( ITextContainer controller, Helper.WordParams param) {
				var element = this.img.table.FindImage( this.img.key);
				var image = ObjectModel.ImageFactory.Create( element, this.img.manager);

				var item = new ObjectModel.ImageTextItem() {
					Image	= image,
					Width	= this.img.width,
					Height	= this.img.height,
				};
				var message = new ObjectModel.ImageMessage( item, param, this.img.manager.MessageDuration);
				return controller.Stream( message);
			}
		}

		public ITextStepContent CreateWordStep( Record.State state) {
			return new StepContent( this);
		}

		public void Reserve( int nest) {
			{
				var element = this.table.FindImage( this.key);
				var image = ObjectModel.ImageFactory.Create( element, this.manager);
				// A key whose image can't be built is skipped here rather than failing.
				if( image != null) {
					image.Reserve();
				}
			}
		}

		public bool CullReserve() {
			return false;
		}

		public void Load( bool isForward, bool isPlaying) {
			if( ! isPlaying) {
				return;
			}

			{
				var element = this.table.FindImage( this.key);
				var image = ObjectModel.ImageFactory.Create( element, this.manager);
				if( image == null) {
					return;
				}
				image.Load();
			}
		}
	}
}
