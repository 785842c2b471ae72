/*
 * Exercises the PDF side of PdfConvert: encryption and password checks, page counts, text
 * conversion over page ranges, merging, splitting, image-to-PDF, image extraction and compression.
 * Inputs come from the test data folder and outputs go to a folder from Data.Folder. Outputs are
 * checked by reading them back with PdfPig for page text and size, or by file bytes and lengths.
 * Progress callbacks are registered before the call that fires them and record what they receive,
 * so the tests can check their order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using Xunit;

namespace PDFHelper.Tests {
	public class PdfTests {
		[Fact]
		public void IsPdfEncrypt() {
			PdfConvert convert = new PdfConvert("t");
			// A JPEG is not a PDF, so detection reports -1 rather than 0.
			Assert.Equal(0, convert.IsPdfEncrypt(Data.Path("sample.pdf")));
			Assert.Equal(1, convert.IsPdfEncrypt(Data.Path("locked.pdf")));
			Assert.Equal(-1, convert.IsPdfEncrypt(Data.Path("photo.jpg")));
		}

		[Fact]
		public void VerifyPdfPassword() {
			PdfConvert convert = new PdfConvert("t");
			Assert.Equal(0, convert.VerifyPdfPassword(Data.Path("locked.pdf"), Data.Password));
			Assert.Equal(-2, convert.VerifyPdfPassword(Data.Path("locked.pdf"), "wrong"));
			Assert.Equal(0, convert.VerifyPdfPassword(Data.Path("sample.pdf"), ""));
		}

		[Fact]
		public void GetPageCount() {
			PdfConvert convert = new PdfConvert("t");
			Assert.Equal(2, convert.GetPageCount(Data.Path("sample.pdf"), ""));
			Assert.Equal(2, convert.GetPageCount(Data.Path("locked.pdf"), Data.Password));
		}

		[Fact]
		public void ConvertToTextFollowsTheRange() {
			string dir = Data.Folder();
			PdfConvert convert = new PdfConvert("t");
			// A start and end of 0 and 0 take the whole document.
			Assert.Equal(0, convert.Convert(10, 0, "", Data.Path("sample.pdf"), dir + "all.txt", 0, 0));
			string all = File.ReadAllText(dir + "all.txt");
			Assert.Contains(Data.PageOne, all);
			Assert.Contains(Data.PageTwo, all);
			Assert.Equal(0, convert.Convert(10, 0, Data.Password, Data.Path("locked.pdf"), dir + "two.txt", 2, 2));
			Assert.DoesNotContain(Data.PageOne, File.ReadAllText(dir + "two.txt"));
			Assert.Contains(Data.PageTwo, File.ReadAllText(dir + "two.txt"));
			// A start past the last page means the first, an end past it the last.
			Assert.Equal(0, convert.Convert(10, 0, "", Data.Path("sample.pdf"), dir + "out.txt", 3, 9));
			Assert.Contains(Data.PageOne, File.ReadAllText(dir + "out.txt"));
			Assert.Contains(Data.PageTwo, File.ReadAllText(dir + "out.txt"));
			// With 0 as the first argument Convert returns -2, and no output is checked.
			Assert.Equal(-2, convert.Convert(0, 0, "", Data.Path("sample.pdf"), dir + "none", 0, 0));
		}

		[Fact]
		public void MergeAppendsRangesInOrder() {
			string dir = Data.Folder();
			List<string> seen = new List<string>();
			PdfConvert convert = new PdfConvert("g");
			// The expected list shows that the callback's first argument is the string given to
			// the constructor.
			convert.setImageProgressCallback((guid, path, start) => seen.Add(guid + Path.GetFileName(path) + start));
			// Merging before any parameter has been added fails with -1.
			Assert.Equal(-1, convert.Merge(dir + "empty.pdf"));
			// A range of 2 to 2 takes page two alone and 0 to 0 takes every page, so the merged
			// file reads page two, then pages one and two of the locked copy.
			convert.AddMergeParam(Data.Path("sample.pdf"), "", 2, 2);
			convert.AddMergeParam(Data.Path("locked.pdf"), Data.Password, 0, 0);
			Assert.Equal(0, convert.Merge(dir + "merged.pdf"));
			Assert.Equal(new[] { Data.PageTwo, Data.PageOne, Data.PageTwo }, Data.PageTexts(dir + "merged.pdf"));
			// Each source reports once with true and then once with false, in the order the
			// sources were added.
			Assert.Equal(new[] { "gsample.pdfTrue", "gsample.pdfFalse", "glocked.pdfTrue", "glocked.pdfFalse" }, seen);
		}

		[Fact]
		public void SplitWritesAFileAnEntry() {
			string dir = Data.Folder();
			int reached = 0;
			PdfConvert convert = new PdfConvert("t");
			// reached changes only on a call whose value equals its max, so it ends at that max,
			// which is 2 for the two-page file.
			convert.setProgressCallback((guid, value, max) => reached = value == max ? max : reached);
			// Each comma entry becomes its own file named after the entry: 1,2 gives 1.pdf and
			// 2.pdf, while 1-2 gives a single 1-2.pdf holding both pages.
			Assert.Equal(0, convert.Split(Data.Path("sample.pdf"), "", dir + "out", "1,2", 0, 0));
			Assert.Equal(2, reached);
			Assert.Equal(0, convert.Split(Data.Path("locked.pdf"), Data.Password, dir + "out", "1-2", 0, 0));
			Assert.Equal(new[] { Data.PageOne }, Data.PageTexts(dir + "out/1.pdf"));
			Assert.Equal(new[] { Data.PageTwo }, Data.PageTexts(dir + "out/2.pdf"));
			Assert.Equal(new[] { Data.PageOne, Data.PageTwo }, Data.PageTexts(dir + "out/1-2.pdf"));
		}

		// A bitmap the test draws, saved in the given format.
		static string Drawn(string dir, int width, int height, ImageFormat format) {
			// The extension is the lower-cased format name, so Bmp gives drawn.bmp, which the
			// expected progress names rely on.
			string path = dir + "drawn." + format.ToString().ToLower();
			using (Bitmap bitmap = new Bitmap(width, height)) {
				// A fixed seed gives the same pixels on every run. Only every fourth pixel in each
				// direction gets a random colour, so the image carries noise and does not shrink
				// to almost nothing.
				Random random = new Random(1);
				for (int x = 0; x < width; x += 4) {
					for (int y = 0; y < height; y += 4) {
						bitmap.SetPixel(x, y, Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
					}
				}
				bitmap.Save(path, format);
			}
			return path;
		}

		static double[][] PageSizes(string pdf) {
			using (PdfDocument doc = PdfDocument.Open(pdf)) {
				// Widths and heights are rounded to whole points so that sizes compare exactly.
				return doc.GetPages().Select(page => new[] { Math.Round(page.Width), Math.Round(page.Height) }).ToArray();
			}
		}

		[Fact]
		public void Image2PdfMakesAPageAnImage() {
			string dir = Data.Folder();
			List<string> seen = new List<string>();
			PdfConvert convert = new PdfConvert("g");
			convert.setImageProgressCallback((guid, path, start) => seen.Add(Path.GetFileName(path) + start));
			convert.AddImages(Data.Path("photo.jpg"));
			convert.AddImages(Drawn(dir, 1190, 1000, ImageFormat.Bmp));
			// With true, every page gets the fixed 595 by 842 size whatever the image.
			Assert.Equal(0, convert.Image2Pdf(dir + "fixed.pdf", true));
			Assert.Equal(new[] { new[] { 595.0, 842 }, new[] { 595.0, 842 } }, PageSizes(dir + "fixed.pdf"));
			Assert.Equal(new[] { "photo.jpgTrue", "photo.jpgFalse", "drawn.bmpTrue", "drawn.bmpFalse" }, seen);
			// With false, the page takes the image's pixel size, as the photo shows.
			Assert.Equal(0, convert.Image2Pdf(dir + "free.pdf", false));
			using (Bitmap photo = new Bitmap(Data.Path("photo.jpg"))) {
				// The drawn 1190 x 1000 image is scaled down to fit, keeping its aspect.
				Assert.Equal(new[] { new double[] { photo.Width, photo.Height }, new[] { 595.0, 500 } }, PageSizes(dir + "free.pdf"));
			}
		}

		[Fact]
		public void ExtractWritesEachImage() {
			string dir = Data.Folder();
			PdfConvert convert = new PdfConvert("t");
			convert.AddImages(Data.Path("photo.jpg"));
			convert.AddImages(Drawn(dir, 40, 30, ImageFormat.Png));
			Assert.Equal(0, convert.Image2Pdf(dir + "images.pdf", false));
			// Formats 0, 1 and 2 give PNG, JPEG and BMP files, checked by the first two bytes of
			// each file.
			byte[][] signatures = { new byte[] { 0x89, (byte)'P' }, new byte[] { 0xFF, 0xD8 }, new byte[] { (byte)'B', (byte)'M' } };
			for (int format = 0; format < 3; format++) {
				string outDir = dir + format + "/";
				// Extract returns the count of images written, into a subfolder of outDir named
				// after the PDF with a suffix.
				Assert.Equal(2, convert.Extract(outDir, dir + "images.pdf", "", 0, 0, format));
				string[] files = Directory.GetFiles(outDir + "images_提取");
				Assert.Equal(2, files.Length);
				Assert.All(files, file => Assert.Equal(signatures[format], Data.Head(file, 2)));
			}
			// A PDF without images returns 0.
			Assert.Equal(0, convert.Extract(dir + "none/", Data.Path("sample.pdf"), "", 0, 0, 0));
		}

		[Fact]
		public void CompressSizeFirstIsSmaller() {
			string dir = Data.Folder();
			PdfConvert convert = new PdfConvert("t");
			convert.AddImages(Drawn(dir, 1200, 1600, ImageFormat.Jpeg));
			Assert.Equal(0, convert.Image2Pdf(dir + "large.pdf", false));
			// The same input is compressed twice, with the last flag false and then true. Only the
			// true run must come out smaller, and its page sizes must match the input.
			Assert.Equal(0, convert.Compress(dir + "large.pdf", "", dir + "quality.pdf", 8, 0, 0, false));
			Assert.Equal(0, convert.Compress(dir + "large.pdf", "", dir + "size.pdf", 10, 0, 0, true));
			Assert.Equal(PageSizes(dir + "large.pdf"), PageSizes(dir + "size.pdf"));
			Assert.True(new FileInfo(dir + "size.pdf").Length < new FileInfo(dir + "quality.pdf").Length);
		}
	}
}
