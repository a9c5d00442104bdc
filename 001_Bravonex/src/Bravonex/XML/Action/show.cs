/*
 * Turns a show element into a step that puts an image on a sprite. The constructor takes the image
 * XML from a table entry named by the image and object attributes, or else from the element's only
 * child, and throws if neither gives one. The image object is built on first use and then kept, so
 * Reserve, Load and the play delegate share one instance, while forward only stores the XML on the
 * sprite record.
 */
using Bravonex.Helper;
using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Bravonex.XML.Action
{
	/// <summary>
	/// 画像を表示します。
	/// </summary>
	public class Show : BaseAction, ActionInterface
	{
		private ObjectModel.ImageInterface image = null;
		private XElement xImage;
		private IImageManager manager;

		public Show(XElement e, IImageManager manager, Bravonex.Class.ConstantValueTable table)
			: base(e)
		{
			String name = e.AttributeStrictString("image");
			String tagName = e.AttributeStrictString("object");
			this.manager = manager;

			if (name == null) {
				// SingleOrDefault throws when there is more than one child element, so a show
				// without an image attribute must have exactly one child.
				this.xImage = e.Elements().SingleOrDefault();
				if (null == this.xImage) {
					throw new Exception("Image is not assigned on show action.");
				}
			} else {
				this.xImage = table.FindImage(name, tagName);
				if (null == this.xImage) {
					throw new Exception("Undefined image " + tagName + ":" + name);
				}
			}
		}

		private ObjectModel.ImageInterface Image
		{
			get {
				if (null == this.image) {
					this.image = ObjectModel.ImageFactory.Create(this.xImage, this.manager);
					if (null == this.image) {
						throw new Exception("Undefined image");
					}

				}
				return this.image;
			}
		}

		public override void Reserve()
		{
			this.Image.Reserve();
		}

		public override void Load(Boolean isForward, Boolean isPlaying)
		{
			if (false == isPlaying) {
				this.Image.Load();
			}
		}

		/// <summary>
		/// Play()およびForward()を生成する。
		/// </summary>
		public StepEval Eval(Record.Sprite current)
		{
			return new StepEval()
			{
				play = delegate(SpriteInterface sprite) {
					return sprite.Show(this.Image);
				},
				forward = delegate(Record.Sprite sprite) {
					sprite.Image = this.xImage;
				}
			};
		}
	}
}
