using System;
 
namespace Helper
{
	internal class ImageMeta {
		public enum ImageFormat {
			png   = 0,
			jpg   = 1,
			other = 2
		}
		
		ImageFormat format;
		protected int width;
		protected int height;
		
		protected ImageMeta(ImageFormat format){
			this.format = format;
			this.width = 0;
			this.height = 0;
		}
		
		public ImageFormat Format { get { return format; } }
		
		public int Width { get { return width; } }
		
		public int Height { get { return height; } }
		
		public virtual bool Alpha { get { return true; } }
		
		public static ImageMeta Load(byte[] bytes)
		{
			ImageMeta m = null;
			
			// PNG magic number: http://www.w3.org/TR/PNG/#5PNG-file-signature
			// First eight bytes of all PNG datastreams always contain the following (decimal) values: 
			// 137 80 78 71 13 10 26 10
			if (bytes[0] == 137 && bytes[1] == 80 && bytes[2] == 78 && bytes[3] == 71)
			{
				m = new PNGFormat(bytes);
			}
			// JPG: first two bytes are always: 255 216
			else if (bytes[0] == 255 && bytes[1] == 216){
				m = new JPGFormat(bytes);
			}
			else
			{
				throw new Exception("Unknown or invalid image Format");
			}
			
			return m;
		}
		
		// Functions to convert byte array to integers
		protected uint ToInt32(byte[] bytes, int offset)
		{
			uint val = 0;
			val = val | (uint)bytes[0 + offset] << 24;
			val = val | (uint)bytes[1 + offset] << 16;
			val = val | (uint)bytes[2 + offset] <<  8;
			val = val | bytes[3 + offset];
			
			return val;
		}

		protected ushort ToInt16(byte[] bytes, int offset)
		{
			ushort val = 0;
			val = (ushort)( val |  (ushort)(bytes[0 + offset] << 8));
			val = (ushort)( val |  bytes[1 + offset]);
			
			return val;
		}
		

		
	}
	
	internal class PNGFormat : ImageMeta {
		public PNGFormat(byte[] bytes) : base(ImageFormat.png) {
	
			//If you want to read a particular image metadata which has integer values
			//use the bit wise left shift operator to convert it to integers

			//http://www.libpng.org/pub/png/spec/1.2/PNG-Chunks.html
			// First chunk in all PNGs starting at byte 8
			// first four bytes are chunk size, next four bytes is Chunk Type
			// IHDR Image header
			// Width: 4 bytes
			// Height: 4 bytes

			// Extract width and height
			this.width = (int) ToInt32(bytes, 16);
			this.height = (int) ToInt32(bytes, 20);
			
		}
		
		public override bool Alpha { get { return true; } }
	}

	internal class JPGFormat : ImageMeta {
		public JPGFormat(byte[] bytes) : base(ImageFormat.jpg) {
		
			//	Reference
			// http://www.openjpeg.org/jpeg_header_format.html
			// http://stackoverflow.com/questions/3267565/determine-image-height-and-width-for-various-image-header-formats
			// http://www.obrador.com/essentialjpeg/headerinfo.htm

			// If you want to read a particular image metadata which has integer values use the bit wise shifting to convert it to integers

			// Keep track of index
			int index= 2;
			
			while (true)
			{
				// Check for the section identifier 0xffXX or 65,472–65,535.
				ushort identifier = ToInt16(bytes, index) ;

				// Check it falls in the range
				if (identifier >= 65472 && identifier < 65488)
				{
					// Check not one of them
					if ( (identifier != 65476) && (identifier != 65480) && (identifier != 65484))
					{
						// Retrieve the dimensions, with statements to allow for padding bytes
						height = ToInt16(bytes, index + 5);
						width  = ToInt16(bytes, index + 7);
						
						break;
					}

				}
				// If not jump to the next section
				ushort section = ToInt16(bytes, index + 2);
				index+=section+2;

			}
		}
		
		public override bool Alpha { get { return false; } }
	}
	
	
}
