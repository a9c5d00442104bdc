/*
 * Decodes WebP images through the native libwebp decoder into a byte buffer of RGBA pixels for a
 * Texture2D. The constructor decodes the first image, which fixes the canvas size. Merge decodes
 * further WebP tiles straight into that buffer at a pixel offset, and Convert uploads the combined
 * buffer. Failures from the checked native calls are thrown as WebPDecodeException.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;
using Bravonex.Lib;

namespace Bravonex.Lib {
public class WebPDecodeException : Exception {
	public WebPDecodeException() : base () {}
	public WebPDecodeException(string message) : base (message) {}
}

public class WebPDecoder {
	const int WEBP_DECODER_ABI_VERSION = 0x0203;
	const int VP8_STATUS_OK = 0;

	/// <summary>
	/// Mirrors libwebp's colorspace enum, so the numeric values must stay in step with the native
	/// header.
	/// </summary>
	enum WEBP_CSP_MODE {
		/* Byte-order: R,G,B,A */
		MODE_RGB = 0, MODE_RGBA = 1,
		MODE_BGR = 2, MODE_BGRA = 3,
		MODE_ARGB = 4, MODE_RGBA_4444 = 5,
		MODE_RGB_565 = 6,
		/* RGB-premultiplied transparent modes (alpha value is preserved) */
		MODE_rgbA = 7, MODE_bgrA = 8,
		MODE_Argb = 9, MODE_rgbA_4444 = 10,
		/* YUV modes must come after RGB ones. */
		MODE_YUV = 11, MODE_YUVA = 12,  /* yuv 4:2:0 */
		MODE_LAST = 13
	};

	/// <summary>
	/// Explicit offsets fix the byte layout handed to native code regardless of field order or
	/// packing, so any added field needs its offset set by hand.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	struct WebPDecoderConfig
	{
		[FieldOffset( 0)] public	WebPBitstreamFeatures	input;
		[FieldOffset(40)] public	WebPDecBuffer			output;
		[FieldOffset(56)] public	WebPDecoderOptions		options;
	}

	[StructLayout(LayoutKind.Explicit)]
	struct WebPBitstreamFeatures {
		[FieldOffset( 0)] public	int width;           // Width in pixels, as read from the bitstream.
		[FieldOffset( 4)] public	int height;          // Height in pixels, as read from the bitstream.
		[FieldOffset( 8)] public	int has_alpha;       // True if the bitstream contains an alpha channel.
		[FieldOffset(12)] public	int has_animation;
		[FieldOffset(16)] public	int format;
		[FieldOffset(20)] public	int no_incremental_decoding;
		[FieldOffset(24)] public	int rotate;
		[FieldOffset(28)] public	int uv_sampling;
		[FieldOffset(32)] public	uint pad0;
		[FieldOffset(36)] public	uint pad1;
	}

	[StructLayout(LayoutKind.Explicit)]
	struct WebPDecBuffer
	{
		[FieldOffset( 0)] public	WEBP_CSP_MODE	colorspace;
		[FieldOffset( 4)] public	int				width;
		[FieldOffset( 8)] public	int				height;
		[FieldOffset(12)] public	int				is_external_memory;
	}

	[StructLayout(LayoutKind.Explicit)]
	struct WebPDecoderOptions
	{
		[FieldOffset( 0)] public	int bypass_filtering;    // if true, skip the in-loop filtering
		[FieldOffset( 4)] public	int no_fancy_upsampling; // if true, use faster pointwise upsampler
		[FieldOffset( 8)] public	int use_cropping;        // if true, cropping is applied _first_
		[FieldOffset(12)] public	int crop_left;           // top-left position for cropping.
		/*                    Will be snapped to even values.*/
		[FieldOffset(16)] public	int crop_top;
		[FieldOffset(20)] public	int crop_width;          // dimension of the cropping area
		/*                    Will be snapped to even values.*/
		[FieldOffset(24)] public	int crop_height;

		[FieldOffset(28)] public	int use_scaling;         // if true, scaling is applied _afterward_
		[FieldOffset(32)] public	int scaled_width;        // final resolution
		[FieldOffset(36)] public	int scaled_height;
		[FieldOffset(40)] public	int use_threads;         // if true, use multi-threaded decoding

		[FieldOffset(44)] public	int dithering_strength;  // dithering strength (0=Off, 100=full)
		[FieldOffset(48)] public	int force_rotation;      // forced rotation (to be applied _last_)
		[FieldOffset(52)] public	int no_enhancement;      // if true, discard enhancement layer

		[FieldOffset(56)] public	uint pad0;
		[FieldOffset(60)] public	uint pad1;
		[FieldOffset(64)] public	uint pad2;
		[FieldOffset(68)] public	uint pad3;
	}

	/* SDK Functions */
	[DllImport("webpdecoder")] static extern int WebPInitDecoderConfigInternal(out WebPDecoderConfig config, int abi_version);
	/// <summary>
	/// Returns a VP8 status code, where VP8_STATUS_OK means the header was read.
	/// </summary>
	[DllImport("webpdecoder")] static extern int WebPGetFeaturesInternal(byte[] data, uint data_size, out WebPBitstreamFeatures features, int abi_version);
	[DllImport("webpdecoder")] static extern int WebPDecode(byte[] data, uint data_size, ref WebPDecoderConfig config);
	[DllImport("webpdecoder")] static extern void WebPFreeDecBuffer(ref WebPDecBuffer output);

	/// <summary>
	/// WebPGetInfo reports success as a nonzero result, the opposite convention from the
	/// status-code call above.
	/// </summary>
	[DllImport("webpdecoder")] static extern int WebPGetInfo(byte[] data, uint data_size, out int width, out int height);
	[DllImport("webpdecoder")] static extern IntPtr WebPDecodeRGBA(byte[] data, uint data_size, out int width, out int height);
	/// <summary>
	/// Each Into function has a managed-array overload and a raw-pointer overload; the pointer form
	/// lets Merge write into the middle of the canvas. Stride is the byte distance between output
	/// rows.
	/// </summary>
	[DllImport("webpdecoder")] static extern IntPtr WebPDecodeRGBAInto(byte[] data, uint data_size, byte[] output_buffer, uint output_buffer_size, int output_stride);
	[DllImport("webpdecoder")] static extern IntPtr WebPDecodeRGBAInto(byte[] data, uint data_size, IntPtr output_buffer, uint output_buffer_size, int output_stride);
	[DllImport("webpdecoder")] static extern IntPtr WebPDecodeRGBInto(byte[] data, uint data_size, byte[] output_buffer, uint output_buffer_size, int output_stride);
	[DllImport("webpdecoder")] static extern IntPtr WebPDecodeRGBInto(byte[] data, uint data_size, IntPtr output_buffer, uint output_buffer_size, int output_stride);
	/// <summary>
	/// The canvas size comes from the first image's header, and image holds width*height*ColorBytes
	/// bytes.
	/// </summary>
	WebPBitstreamFeatures features;
	byte[] image;

	public WebPDecoder(byte[] data) {
		WebPGetFeatures (data, out features);
		image = WebPDecodeRGBAInto (data, features.width, features.height);
	}

	public static void WebPGetInfo(byte[] data, out int width, out int height) {
		int result = WebPGetInfo (data, (uint)data.Length, out width, out height);
		if (result != 0) {
			return;
		} else {
			throw new WebPDecodeException ("Decode error on getting info.");
		}
	}

	static void WebPGetFeatures(byte[] data, out WebPBitstreamFeatures features) {
		int result = WebPGetFeaturesInternal (data, (uint)data.Length, out features, WEBP_DECODER_ABI_VERSION);
		if (result == VP8_STATUS_OK) {
			return;
		} else {
			throw new WebPDecodeException ("Decode error on getting features.");
		}
	}

	public static byte[] WebPDecodeRGBInto(byte[] data, int width, int height) {
		// Packed 3-byte pixels with stride width*3; for example, 256x128 needs 98304 bytes. A null
		// pointer result means decoding failed.
		byte[] output = new byte[width * height * 3];
		if (WebPDecodeRGBInto (data, (uint)data.Length, output, (uint)output.Length, width*3) == IntPtr.Zero) {
			throw new WebPDecodeException ("Decode error.");
		}
		return output;
	}

	public static byte[] WebPDecodeRGBAInto(byte[] data, int width, int height) {
		// Four bytes per pixel: 256x128 gives 131072 bytes with a row stride of 1024.
		byte[] output = new byte[width * height * 4];
		if (WebPDecodeRGBAInto (data, (uint)data.Length, output, (uint)output.Length, width*4) == IntPtr.Zero) {
			throw new WebPDecodeException ("Decode error.");
		}
		return output;
	}

	int ColorBytes {
		get {
			// HasAlpha returns true, so this is always 4 and the canvas is treated as RGBA
			// throughout.
			return HasAlpha ? 4 : 3;
		}
	}

	public bool HasAlpha {
		get {
			return true;
		}
	}

	public void Merge(byte[] data, int offsetx, int offsety) {
		WebPBitstreamFeatures tileFeatures;
		WebPGetFeatures (data, out tileFeatures);
		// Offsets arrive counted from the top, but Texture2D raw data starts at the bottom row, so
		// the tile's row is counted back from the end. With a canvas 512 tall, a tile 256 tall and
		// offsety 0, this gives row 256, filling rows 256 to 511.
		offsety = features.height - tileFeatures.height - offsety; // Y倒り対策(とりあえずケツにもっていく)
		if (offsetx < 0 || offsety < 0 || offsetx + tileFeatures.width > features.width || offsety + tileFeatures.height > features.height) {
			throw new WebPDecodeException ("Tile outside the canvas.");
		}

		// Pinning keeps the garbage collector from moving the canvas while the native decoder
		// writes through the raw pointer.
		var handle = GCHandle.Alloc(image, GCHandleType.Pinned );
		// This is the byte offset of the tile's first pixel: a canvas 1024 wide with offsetx 256
		// and offsety 256 gives (256 + 256*1024)*4 = 1049600.
		var ptr = Marshal.UnsafeAddrOfPinnedArrayElement (image, (offsetx + offsety * features.width) * ColorBytes);
		IntPtr result;
		if (HasAlpha) {
			// Stride is the full canvas row, so each decoded tile row lands one canvas row further
			// on; the size limit covers the tile's rows at canvas width.
			result = WebPDecodeRGBAInto (
				data,
				(uint)data.Length,
				ptr,
				(uint)(features.width * tileFeatures.height * ColorBytes),
				features.width * ColorBytes);
		} else {
			result = WebPDecodeRGBInto (
				data,
				(uint)data.Length,
				ptr,
				(uint)(features.width * tileFeatures.height * ColorBytes),
				features.width * ColorBytes);
		}

		handle.Free ();
		if (result == IntPtr.Zero) {
			throw new WebPDecodeException ("Decode error.");
		}
	}

	public Texture2D Convert() {
		Texture2D tex;

		if(HasAlpha)
		{
			// RGBA32 matches the four bytes per pixel written into image, and LoadRawTextureData
			// needs that match to fill the texture exactly.
			tex = new Texture2D(features.width, features.height, TextureFormat.RGBA32, false);
		}
		else
		{
			tex = new Texture2D(features.width, features.height, TextureFormat.RGB24, false);
		}

		tex.LoadRawTextureData(image);
		tex.Apply();

		return tex;
	}
}
}
