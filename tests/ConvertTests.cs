/*
 * xUnit tests that run PdfConvert.Convert on the PDFs from Data and check what lands on disk: file
 * signatures, pixel widths, page text, sheet and slide counts, and the progress callback's last
 * report. Each test writes into a fresh temporary folder from Data.Folder and expects 0 from each
 * conversion that should succeed.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using NPOI.XSSF.UserModel;
using Xunit;

namespace PDFHelper.Tests {
	public class ConvertTests {
		[Fact]
		public void TiffAPageAt150Dpi() {
			string dir = Data.Folder();
			string reached = "";
			PdfConvert convert = new PdfConvert("g");
			convert.setProgressCallback((guid, value, max) => reached = guid + value + "/" + max);
			// Format 8 with option 0 and the password writes one TIFF for each page, named
			// locked_1 and locked_2. The callback's last report is value 2 of 2, so reached
			// becomes "g2/2".
			Assert.Equal(0, convert.Convert(8, 0, Data.Password, Data.Path("locked.pdf"), dir, 0, 0));
			Assert.Equal("g2/2", reached);
			for (int n = 1; n <= 2; n++) {
				using (Bitmap tiff = new Bitmap(dir + "locked_" + n + ".tif")) {
					// Each file must start with "II", the little-endian TIFF byte-order mark.
					Assert.Equal(new byte[] { (byte)'I', (byte)'I' }, Data.Head(dir + "locked_" + n + ".tif", 2));
					// At 150 dpi, 1240 pixels is a page about 595 points wide (1240 × 72 / 150 ≈
					// 595), with one pixel of slack either way.
					Assert.InRange(tiff.Width, 1239, 1241);
				}
			}
		}

		[Fact]
		public void ImagesInEachFormatAndResolution() {
			string dir = Data.Folder();
			PdfConvert convert = new PdfConvert("t");
			string[] suffixes = { ".png", ".jpg", ".gif", ".bmp" };
			// These are the leading bytes of PNG, JPEG, GIF and BMP files, matched by index with
			// formats 11 to 14 and with the suffixes.
			byte[][] signatures = { new byte[] { 0x89, (byte)'P' }, new byte[] { 0xFF, 0xD8 }, new byte[] { (byte)'G', (byte)'I' }, new byte[] { (byte)'B', (byte)'M' } };
			for (int format = 11; format <= 14; format++) {
				// Range 0, 0 gives both pages, sample_1 and sample_2, and each format keeps its
				// own suffix in the shared folder.
				Assert.Equal(0, convert.Convert(format, 7, "", Data.Path("sample.pdf"), dir, 0, 0));
				for (int n = 1; n <= 2; n++) {
					Assert.Equal(signatures[format - 11], Data.Head(dir + "sample_" + n + suffixes[format - 11], 2));
				}
			}
			// Options 5, 6 and 7: 300, 150 and 72 dpi; a range writes its pages from _1 on.
			int[] widths = { 2480, 1240, 595 };
			for (int option = 5; option <= 7; option++) {
				// This folder does not exist yet, so Convert is expected to create it.
				string outPath = dir + option + "/";
				Assert.Equal(0, new PdfConvert("t").Convert(11, option, "", Data.Path("sample.pdf"), outPath, 2, 2));
				// Range 2, 2 leaves exactly one file, page two renumbered as sample_1.
				Assert.Equal(new[] { "sample_1.png" }, Directory.GetFiles(outPath).Select(Path.GetFileName));
				using (Bitmap png = new Bitmap(outPath + "sample_1.png")) {
					// At 72 dpi pixels equal points, so the page is 595 wide. That gives 595 × 300
					// / 72 ≈ 2479 and 595 × 150 / 72 ≈ 1240, each within one pixel.
					Assert.InRange(png.Width, widths[option - 5] - 1, widths[option - 5] + 1);
				}
			}
			// Page two at 72 dpi must come out byte for byte the same from the full run and from
			// the ranged run.
			Assert.Equal(File.ReadAllBytes(dir + "sample_2.png"), File.ReadAllBytes(dir + "7/sample_1.png"));
		}

		[Fact]
		public void HtmlHoldsEachPage() {
			string dir = Data.Folder();
			PdfConvert convert = new PdfConvert("t");
			// Format 9 writes a single HTML file that holds the text of both pages.
			Assert.Equal(0, convert.Convert(9, 0, "", Data.Path("sample.pdf"), dir + "out.html", 0, 0));
			string html = File.ReadAllText(dir + "out.html");
			Assert.Contains(Data.PageOne, html);
			Assert.Contains(Data.PageTwo, html);
			// The retry count lasts an instance: its tenth save is skipped and shown as failed.
			for (int n = 2; n < 10; n++) {
				Assert.Equal(0, convert.Convert(9, 0, "", Data.Path("sample.pdf"), dir + "out.html", 0, 0));
			}
			// The first call and the eight loop calls (n = 2 to 9) make nine saves, so this tenth
			// call returns -1.
			Assert.Equal(-1, convert.Convert(9, 0, "", Data.Path("sample.pdf"), dir + "late.html", 0, 0));
		}

		[Fact]
		public void WordEditableAndLayout() {
			string dir = Data.Folder();
			string reached = "";
			PdfConvert convert = new PdfConvert("g");
			// value == max turns into True or False, so "gTrue" means the last report reached its
			// maximum.
			convert.setProgressCallback((guid, value, max) => reached = guid + (value == max));
			foreach (int option in new[] { 1, 2 }) {
				// Formats 3 and 2 must write a .docx and a .doc under both option 1 and option 2.
				Assert.Equal(0, convert.Convert(3, option, "", Data.Path("sample.pdf"), dir + option + ".docx", 0, 0));
				Assert.Equal(0, convert.Convert(2, option, "", Data.Path("sample.pdf"), dir + option + ".doc", 0, 0));
				// D0 CF 11 E0 starts an OLE compound file, the container of binary .doc files.
				Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, Data.Head(dir + option + ".doc", 4));
				// The .doc holds its text as 8-bit characters.
				foreach (string text in new[] { Data.ZipText(dir + option + ".docx", "word/document.xml"), Encoding.ASCII.GetString(File.ReadAllBytes(dir + option + ".doc")) }) {
					Assert.Contains(Data.PageOne, text);
					Assert.Contains(Data.PageTwo, text);
				}
			}
			Assert.Equal("gTrue", reached);
		}

		[Fact]
		public void PptxASlideAPage() {
			string dir = Data.Folder();
			PdfConvert convert = new PdfConvert("t");
			// Format 4 writes to out.ppt, yet SlideCount opens it as a zip, so the test expects a
			// slide package under that name too.
			Assert.Equal(0, convert.Convert(4, 0, "", Data.Path("sample.pdf"), dir + "out.ppt", 0, 0));
			Assert.Equal(0, convert.Convert(5, 0, "", Data.Path("sample.pdf"), dir + "out.pptx", 0, 0));
			// The two pages of sample.pdf must give two slides in each file.
			Assert.Equal(2, Data.SlideCount(dir + "out.ppt"));
			Assert.Equal(2, Data.SlideCount(dir + "out.pptx"));
		}

		[Fact]
		public void ExcelOneOrManyWorksheets() {
			string dir = Data.Folder();
			PdfConvert convert = new PdfConvert("t");
			XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
			// Option 3 puts all pages on one worksheet, and option 4 gives each page its own
			// worksheet.
			foreach (int option in new[] { 3, 4 }) {
				Assert.Equal(0, convert.Convert(6, option, "", Data.Path("sample.pdf"), dir + option + ".xls", 0, 0));
				// Format 6 output is read as XML Spreadsheet 2003, even under the .xls name.
				XElement[] sheets = XDocument.Load(dir + option + ".xls").Root.Elements(ss + "Worksheet").ToArray();
				Assert.Equal(option == 3 ? 1 : 2, sheets.Length);
				// Each page is a single text line, so under either option the last row of the last
				// sheet holds page two.
				Assert.Equal(Data.PageTwo, sheets.Last().Descendants(ss + "Row").Last().Value);
				Assert.Equal(0, convert.Convert(7, option, "", Data.Path("sample.pdf"), dir + option + ".xlsx", 0, 0));
				XSSFWorkbook book = new XSSFWorkbook(dir + option + ".xlsx");
				Assert.Equal(option == 3 ? 1 : 2, book.NumberOfSheets);
				Assert.Equal(Data.PageOne, book.GetSheetAt(0).GetRow(0).GetCell(0).StringCellValue);
				// With one sheet, page two is its second row; with two sheets, it is the first row
				// of the second sheet.
				Assert.Equal(Data.PageTwo, book.GetSheetAt(book.NumberOfSheets - 1).GetRow(option == 3 ? 1 : 0).GetCell(0).StringCellValue);
			}
		}
	}
}
