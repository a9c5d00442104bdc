/*
 * Maps XML elements to image model objects by local name for each kind of image container. There
 * are three name sets. Graphics allow picture and webp, and sprites add merge. Blends build
 * texture models for picture and webp and add grayscale, blur, softlight and hardlight. Comments
 * give null, which is dropped, and any other name throws. The CreateGraphics extensions choose a
 * set only by the receiver's type; the receiver itself is never used.
 */
using Bravonex.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ObjectModel
{
	/// <summary>
	/// 画像オブジェクト生成に使う機能
	/// </summary>
	static class GraphicFactory
	{
		/// <summary>
		/// Graphicを生成する。
		/// </summary>
		static IGraphic CreateGraphic(XElement e, String remoteRoot)
		{
			switch (e.Name.LocalName) {
				case "picture":
					return new NormalSpriteModel(e, remoteRoot);

				case "webp":
					return new WebPSpriteModel(e, remoteRoot);

				case "#comment":
					return null;

				default:
					// The message uses the full Name, so a namespaced element shows its namespace
					// as well.
					throw new Exception("Undefined graphic:" + e.Name);
			}
		}

		/// <summary>
		/// Spriteを生成する。
		/// </summary>
		static ISingleSprite CreateSprite(XElement e, String remoteRoot)
		{
			switch (e.Name.LocalName) {
				case "picture":
					return new NormalSpriteModel(e, remoteRoot);

				case "webp":
					return new WebPSpriteModel(e, remoteRoot);

				// Only the sprite set accepts merge, so merged images may nest in sprite
				// containers but not serve as blend input or plain graphics.
				case "merge":
					return new MergedSpriteModel(e, remoteRoot);

				case "#comment":
					return null;

				default:
					throw new Exception("Undefined sprite:" + e.Name);
			}
		}

		/// <summary>
		/// IMergeTextureを生成する。
		/// </summary>
		static IMergeTexture CreateBlend(XElement e, String remoteRoot)
		{
			switch (e.Name.LocalName) {
				case "picture":
					return new NormalTextureModel(e, remoteRoot);

				case "webp":
					return new WebPTextureModel(e, remoteRoot);

				case "grayscale":
					return new Grayscale(e);

				case "blur":
					return new Blur(e);

				case "softlight":
					return new Softlight(e);

				case "hardlight":
					return new Hardlight(e);

				case "#comment":
					return null;

				default:
					throw new Exception("Undefined blend:" + e.Name);
			}
		}

		/// <summary>
		/// Single-type form for when the factory already returns the wanted element type.
		/// </summary>
		static IEnumerable<Type> _Create<Type>(IEnumerable<XElement> elems, String remoteRoot, Func<XElement, String, Type> factory)
		{
			return _Create<Type, Type>(elems, remoteRoot, factory);
		}

		/// <summary>
		/// The Type : TResult constraint lets a sprite factory fill a sequence of a wider
		/// interface, as the Single overload does with ISpriteGraphic.
		/// </summary>
		static IEnumerable<TResult> _Create<Type, TResult>(IEnumerable<XElement> elems, String remoteRoot, Func<XElement, String, Type> factory) where Type : TResult
		{
			// Results are converted to the wider type, nulls removed, and the
			// sequence evaluated at once, so construction errors surface here.
			return (
				from e in elems
				select (TResult)factory(e, remoteRoot) into g
				where g != null
				select g).ToArray();
		}

		//Graphic
		public static IEnumerable<IGraphic> CreateGraphics(this BaseImage im, IEnumerable<XElement> elems, String remoteRoot)
		{
			// Uses the graphic set, so a merge element throws here.
			return _Create<IGraphic>(elems, remoteRoot, GraphicFactory.CreateGraphic);
		}

		/// <summary>
		/// Imageが子に持つことが出来る画像クラス群を生成する。
		/// </summary>
		public static IEnumerable<ISingleSprite> CreateGraphics(this Image im, IEnumerable<XElement> elems, String remoteRoot)
		{
			return _Create<ISingleSprite>(elems, remoteRoot, GraphicFactory.CreateSprite);
		}

		/// <summary>
		/// Patchが子に持つことが出来る画像クラス群を生成する。
		/// </summary>
		public static IEnumerable<ISpriteGraphic> CreateGraphics(this Single im, IEnumerable<XElement> elems, String remoteRoot)
		{
			return _Create<ISingleSprite, ISpriteGraphic>(elems, remoteRoot, GraphicFactory.CreateSprite);
		}

		public static IEnumerable<ISingleSprite> CreateGraphics(this Patchryt im, IEnumerable<XElement> elems, String remoteRoot)
		{
			return _Create<ISingleSprite>(elems, remoteRoot, GraphicFactory.CreateSprite);
		}

		public static IEnumerable<ISingleSprite> CreateGraphics(this ScreenImage im, IEnumerable<XElement> elems, String remoteRoot)
		{
			return _Create<ISingleSprite>(elems, remoteRoot, GraphicFactory.CreateSprite);
		}

		public static IEnumerable<ISingleSprite> CreateGraphics(this AnimeSprite im, IEnumerable<XElement> elems, String remoteRoot)
		{
			return _Create<ISingleSprite>(elems, remoteRoot, GraphicFactory.CreateSprite);
		}

		/// <summary>
		/// MergedImageが子に持つことが出来る画像クラス群を生成する。
		/// </summary>
		public static IEnumerable<IMergeTexture> CreateGraphics(this MergedSpriteModel im, IEnumerable<XElement> elems, String remoteRoot)
		{
			// Children of a merged sprite are built as blend steps, so picture and webp become
			// texture models here rather than sprites.
			return _Create<IMergeTexture>(elems, remoteRoot, GraphicFactory.CreateBlend);
		}
	}
}
