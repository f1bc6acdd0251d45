/*
 * Turns a string into a QR code with ZXing's pixel writer and puts the raw pixels behind a
 * hand-written BMP header, so the result can be shown as a Xamarin.Forms image.
 */
using System.IO;
using Xamarin.Forms;
using ZXing;
using ZXing.QrCode;

namespace DRABETRO.Services
{
	// The voucher as a QR code, an uncompressed 32-bit bitmap (BMP); no code, no image.
	public class BarcodeGenerator : IBarcodeGenerator
	{
		public ImageSource GenerateBarcode(string code)
		{
			if (string.IsNullOrEmpty(code))
				return null;

			var writer = new BarcodeWriterPixelData
			{
				Format = BarcodeFormat.QR_CODE,
				Options = new QrCodeEncodingOptions { Width = 300, Height = 300, Margin = 1 }
			};
			var pixels = writer.Write(code);

			var stream = new MemoryStream();
			var bmp = new BinaryWriter(stream);
			bmp.Write((byte)'B');
			bmp.Write((byte)'M');
			// The 14 file-header bytes and 40 info-header bytes make the 54-byte pixel offset, so
			// 300 by 300 pixels at 4 bytes give a file size of 360000 + 54 = 360054.
			bmp.Write(54 + pixels.Pixels.Length);
			bmp.Write(0);
			bmp.Write(54);
			bmp.Write(40);
			bmp.Write(pixels.Width);
			bmp.Write(-pixels.Height); // rows top down
			bmp.Write((short)1);
			bmp.Write((short)32);
			bmp.Write(0);
			bmp.Write(pixels.Pixels.Length);
			// These 16 zero bytes fill the two resolutions and the two palette counts.
			bmp.Write(new byte[16]);
			bmp.Write(pixels.Pixels);
			var bytes = stream.ToArray();

			// Each read opens a new stream over the same bytes, so the source can be loaded more
			// than once.
			return ImageSource.FromStream(() => new MemoryStream(bytes));
		}
	}
}
