// Stand-in for Aspose.Pdf: only the members PdfConvert.cs calls. The document model runs on PdfPig;
// conversions go to LibreOffice (Office.cs), poppler's pdftoppm, System.Drawing and NPOI.
// Optimization re-encodes JPEG images and links duplicate streams; ResizeImages and MaxResolution
// are kept only, images are never resized.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;
using UglyToad.PdfPig.Exceptions;
using UglyToad.PdfPig.Tokens;
using UglyToad.PdfPig.Writer;

namespace Aspose.Pdf {
	public class InvalidPasswordException : Exception {
		public InvalidPasswordException(string message) : base(message) {
		}
	}

	public class Rectangle {
		public double LLX, LLY, URX, URY;

		public Rectangle(double llx, double lly, double urx, double ury) {
			LLX = llx;
			LLY = lly;
			URX = urx;
			URY = ury;
		}
	}

	public class MarginInfo {
		public double Left, Right, Top, Bottom;
	}

	public class PageInfo {
		public MarginInfo Margin = new MarginInfo();
	}

	public class Image {
		public Stream ImageStream;
		public double FixWidth, FixHeight;
	}

	public class Page {
		// A page of a loaded file is the pair (document, page number); a new page has no source.
		internal readonly PdfDocument Source;
		internal readonly int Number;
		private Resources m_resources;

		public Rectangle CropBox, MediaBox;
		public PageInfo PageInfo = new PageInfo();
		public List<Image> Paragraphs = new List<Image>();

		internal Page(PdfDocument source, int number) {
			Source = source;
			Number = number;
		}

		public Resources Resources => m_resources ?? (m_resources = new Resources(Source?.GetPage(Number)));

		// The page's text in content order; a new page holds none.
		internal string Text => Source == null ? "" : ContentOrderTextExtractor.GetText(Source.GetPage(Number));

		internal string[] Lines => Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

		internal void Build(PdfDocumentBuilder builder) {
			if (Source != null) {
				builder.AddPage(Source, Number);
				return;
			}
			double height = MediaBox.URY - MediaBox.LLY;
			PdfPageBuilder page = builder.AddPage(MediaBox.URX - MediaBox.LLX, height);
			// Each image is drawn at the top left inside the margin.
			double left = PageInfo.Margin.Left, top = height - PageInfo.Margin.Top;
			// Every image is placed at the same top-left corner, so several images on one page
			// overlap; Aspose lays paragraphs out one below another.
			foreach (Image image in Paragraphs) {
				PdfRectangle place = new PdfRectangle(left, top - image.FixHeight, left + image.FixWidth, top);
				MemoryStream bytes = new MemoryStream();
				image.ImageStream.Position = 0;
				image.ImageStream.CopyTo(bytes);
				byte[] data = bytes.ToArray();
				if (data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8) {
					page.AddJpeg(data, place);
				} else if (data.Length > 1 && data[0] == 0x89 && data[1] == 'P') {
					page.AddPng(data, place);
				} else {
					using (Bitmap bitmap = new Bitmap(new MemoryStream(data))) {
						MemoryStream png = new MemoryStream();
						bitmap.Save(png, ImageFormat.Png);
						page.AddPng(png.ToArray(), place);
					}
				}
			}
		}
	}

	public class PageCollection {
		private readonly List<Page> m_pages = new List<Page>();

		public Page this[int index] => m_pages[index - 1];

		public int Count => m_pages.Count;

		// A new A4 page.
		public Page Add() {
			Page page = new Page(null, 0) { MediaBox = new Rectangle(0, 0, 595, 842) };
			m_pages.Add(page);
			return page;
		}

		public void Insert(int index, Page page) {
			m_pages.Insert(index - 1, page);
		}

		public void Insert(int index, PageCollection pages) {
			m_pages.InsertRange(index - 1, pages.m_pages);
		}

		public void Accept(Text.TextAbsorber absorber) {
			m_pages.ForEach(absorber.Visit);
		}

		internal List<Page> List => m_pages;
	}

	public class Resources {
		public XImageCollection Images;

		internal Resources(UglyToad.PdfPig.Content.Page page) {
			Images = new XImageCollection(page == null ? new List<IPdfImage>() : new List<IPdfImage>(page.GetImages()));
		}
	}

	public class XImageCollection {
		private readonly List<IPdfImage> m_images;

		internal XImageCollection(List<IPdfImage> images) {
			m_images = images;
		}

		public XImage this[int index] => new XImage(m_images[index - 1]);

		public int Count => m_images.Count;
	}

	public class XImage {
		private readonly IPdfImage m_image;

		internal XImage(IPdfImage image) {
			m_image = image;
		}

		// PdfPig's PNG where it decodes the image, else the raw bytes (a JPEG), in the given format.
		public void Save(Stream output, ImageFormat format) {
			byte[] data = m_image.TryGetPng(out byte[] png) ? png : m_image.RawMemory.ToArray();
			using (Bitmap bitmap = new Bitmap(new MemoryStream(data))) {
				bitmap.Save(output, format);
			}
		}
	}

	public class Document : IDisposable {
		private PdfDocument m_pdf;
		private Optimization.OptimizationOptions m_optimization;

		public PageCollection Pages { get; } = new PageCollection();

		// Kept only.
		public bool IgnoreCorruptedObjects { get; set; }

		public Document() {
		}

		public Document(string path, string password) {
			Load(File.ReadAllBytes(path), password);
		}

		// Reads the stream from its start and leaves it open.
		public Document(Stream input, bool isManagedStream) {
			MemoryStream data = new MemoryStream();
			input.Position = 0;
			input.CopyTo(data);
			Load(data.ToArray(), null);
		}

		private void Load(byte[] data, string password) {
			try {
				m_pdf = PdfDocument.Open(data, new ParsingOptions { Password = password ?? "" });
			} catch (PdfDocumentEncryptedException e) {
				throw new InvalidPasswordException(e.Message);
			}
			for (int number = 1; number <= m_pdf.NumberOfPages; number++) {
				Pages.List.Add(new Page(m_pdf, number));
			}
		}

		// Applied at the next Save.
		public void OptimizeResources(Optimization.OptimizationOptions options) {
			m_optimization = options;
		}

		private byte[] Build() {
			MemoryStream output = new MemoryStream();
			PdfWriterType type = m_optimization != null && m_optimization.LinkDuplcateStreams ? PdfWriterType.ObjectInMemoryDedup : PdfWriterType.Default;
			ITokenWriter writer = m_optimization != null && m_optimization.ImageCompressionOptions.CompressImages
				? new Optimization.CompressingTokenWriter(m_optimization.ImageCompressionOptions.ImageQuality) : null;
			using (PdfDocumentBuilder builder = new PdfDocumentBuilder(output, false, type, 1.7, writer)) {
				Pages.List.ForEach(page => page.Build(builder));
			}
			return output.ToArray();
		}

		public void Save(string path) {
			File.WriteAllBytes(path, Build());
		}

		// Writes from the stream's start and cuts it to what was written.
		public void Save(Stream output) {
			byte[] data = Build();
			output.Position = 0;
			output.Write(data, 0, data.Length);
			output.SetLength(data.Length);
			output.Flush();
		}

		// Writes the document to a temporary PDF, which the options turn into their format at path.
		public void Save(string path, UnifiedSaveOptions options) {
			string pdf = Path.Combine(Office.TempDir(), "document.pdf");
			Save(pdf);
			options.Write(this, pdf, path);
			// This stub reports progress once, after the file is written, with Value equal to
			// MaxValue (the page count); Aspose raises progress events while it converts.
			options.CustomProgressHandler?.Invoke(new UnifiedSaveOptions.ProgressEventHandlerInfo {
				EventType = ProgressEventType.TotalProgress,
				Value = Pages.Count,
				MaxValue = Pages.Count
			});
		}

		public void FreeMemory() {
			m_pdf?.Dispose();
		}

		public void Dispose() {
			m_pdf?.Dispose();
		}
	}

	public enum ProgressEventType {
		TotalProgress
	}

	public abstract class UnifiedSaveOptions {
		public delegate void ConversionProgressEventHandler(ProgressEventHandlerInfo eventInfo);

		public class ProgressEventHandlerInfo {
			public ProgressEventType EventType;
			public int Value, MaxValue;
		}

		public ConversionProgressEventHandler CustomProgressHandler;

		// Turns pdf, the document saved as a PDF, into this format at path.
		internal abstract void Write(Document doc, string pdf, string path);
	}

	public class DocSaveOptions : UnifiedSaveOptions {
		public enum DocFormat {
			Doc,
			DocX
		}

		public enum RecognitionMode {
			Textbox,
			Flow
		}

		public DocFormat Format;
		public RecognitionMode Mode;
		// Kept only.
		public bool RecognizeBullets;
		public float RelativeHorizontalProximity;

		// Flow: an editable paragraph a text line; Textbox: LibreOffice's PDF import.
		internal override void Write(Document doc, string pdf, string path) {
			string format = Format == DocFormat.Doc ? "doc" : "docx";
			if (Mode == RecognitionMode.Flow) {
				string text = Path.Combine(Office.TempDir(), "document.txt");
				File.WriteAllLines(text, doc.Pages.List.SelectMany(page => page.Lines));
				Office.Save(text, format, path, "Text (encoded):UTF8");
			} else {
				Office.Save(pdf, format, path, "writer_pdf_import");
			}
		}
	}

	public class PptxSaveOptions : UnifiedSaveOptions {
		internal override void Write(Document doc, string pdf, string path) {
			Office.Save(pdf, "pptx", path, "impress_pdf_import");
		}
	}

	// A row a text line: a worksheet a page, or one worksheet for all.
	public class ExcelSaveOptions : UnifiedSaveOptions {
		public enum ExcelFormat {
			XMLSpreadSheet2003,
			XLSX
		}

		public enum ConversionEngines {
			TextHeuristic
		}

		public ExcelFormat Format;
		public bool MinimizeTheNumberOfWorksheets;
		// Kept only.
		public ConversionEngines ConversionEngine;

		internal override void Write(Document doc, string pdf, string path) {
			// Each text line fills one cell in the first column; Aspose instead places text in
			// cells by where it sits on the page.
			List<string[]> sheets = doc.Pages.List.Select(page => page.Lines).ToList();
			if (MinimizeTheNumberOfWorksheets) {
				sheets = new List<string[]> { sheets.SelectMany(lines => lines).ToArray() };
			}
			if (Format == ExcelFormat.XLSX) {
				XSSFWorkbook book = new XSSFWorkbook();
				for (int i = 0; i < sheets.Count; i++) {
					ISheet sheet = book.CreateSheet("Sheet" + (i + 1));
					for (int row = 0; row < sheets[i].Length; row++) {
						sheet.CreateRow(row).CreateCell(0).SetCellValue(sheets[i][row]);
					}
				}
				using (FileStream output = File.Create(path)) {
					book.Write(output);
				}
				return;
			}
			XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
			new XDocument(new XProcessingInstruction("mso-application", "progid=\"Excel.Sheet\""),
				new XElement(ss + "Workbook", new XAttribute(XNamespace.Xmlns + "ss", ss),
					sheets.Select((lines, i) => new XElement(ss + "Worksheet", new XAttribute(ss + "Name", "Sheet" + (i + 1)),
						new XElement(ss + "Table", lines.Select(line => new XElement(ss + "Row",
							new XElement(ss + "Cell", new XElement(ss + "Data", new XAttribute(ss + "Type", "String"), line))))))))).Save(path);
		}
	}

	// One HTML file: each page's text lines as paragraphs.
	public class HtmlSaveOptions : UnifiedSaveOptions {
		internal override void Write(Document doc, string pdf, string path) {
			StringBuilder html = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"></head><body>\n");
			// Only text is written, one paragraph a line; Aspose's HTML output keeps the pages'
			// layout, fonts and images.
			foreach (Page page in doc.Pages.List) {
				html.Append("<div>\n");
				foreach (string line in page.Lines) {
					html.Append("<p>").Append(WebUtility.HtmlEncode(line)).Append("</p>\n");
				}
				html.Append("</div>\n");
			}
			File.WriteAllText(path, html.Append("</body></html>\n").ToString());
		}
	}
}

namespace Aspose.Pdf.Devices {
	public class Resolution {
		public int X, Y;

		public Resolution(int value) {
			X = Y = value;
		}
	}

	// Renders a page with poppler's pdftoppm and writes it in the device's format.
	public abstract class ImageDevice {
		private readonly Resolution m_resolution;

		protected ImageDevice(Resolution resolution) {
			m_resolution = resolution;
		}

		public void Process(Page page, Stream output) {
			using (Bitmap bitmap = Render(page, m_resolution)) {
				Write(bitmap, output);
			}
		}

		internal abstract void Write(Bitmap bitmap, Stream output);

		// The page as a one-page temporary PDF, rendered to PNG.
		internal static Bitmap Render(Page page, Resolution resolution) {
			string dir = Office.TempDir();
			Document single = new Document();
			single.Pages.Insert(1, page);
			single.Save(Path.Combine(dir, "page.pdf"));
			string arguments = "-rx " + resolution.X + " -ry " + resolution.Y + " -png -singlefile ";
			if (Office.Run("pdftoppm", arguments + Office.Quote(Path.Combine(dir, "page.pdf")) + " " + Office.Quote(Path.Combine(dir, "page")), out string output) != 0) {
				throw new IOException("pdftoppm: " + output);
			}
			return new Bitmap(new MemoryStream(File.ReadAllBytes(Path.Combine(dir, "page.png"))));
		}
	}

	public class PngDevice : ImageDevice {
		public PngDevice(Resolution resolution) : base(resolution) {
		}

		internal override void Write(Bitmap bitmap, Stream output) {
			bitmap.Save(output, ImageFormat.Png);
		}
	}

	public class JpegDevice : ImageDevice {
		private readonly int m_quality;

		public JpegDevice(Resolution resolution, int quality) : base(resolution) {
			m_quality = quality;
		}

		internal override void Write(Bitmap bitmap, Stream output) {
			Save(bitmap, output, m_quality);
		}

		internal static void Save(Bitmap bitmap, Stream output, int quality) {
			EncoderParameters parameters = new EncoderParameters(1);
			parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
			bitmap.Save(output, ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid), parameters);
		}
	}

	public class GifDevice : ImageDevice {
		public GifDevice(Resolution resolution) : base(resolution) {
		}

		internal override void Write(Bitmap bitmap, Stream output) {
			bitmap.Save(output, ImageFormat.Gif);
		}
	}

	public class BmpDevice : ImageDevice {
		public BmpDevice(Resolution resolution) : base(resolution) {
		}

		internal override void Write(Bitmap bitmap, Stream output) {
			bitmap.Save(output, ImageFormat.Bmp);
		}
	}

	// Kept only.
	public enum CompressionType {
		None
	}

	public enum ColorDepth {
		Default
	}

	public enum ShapeType {
		Portait
	}

	public class TiffSettings {
		public CompressionType Compression;
		public ColorDepth Depth;
		public ShapeType Shape;
		public bool SkipBlankPages;
	}

	// The settings are kept only; libgdiplus writes no multi-page TIFF, so a call takes one page.
	public class TiffDevice : ImageDevice {
		public TiffDevice(Resolution resolution, TiffSettings settings) : base(resolution) {
		}

		public void Process(Document document, int fromPage, int toPage, Stream output) {
			// Aspose writes the pages fromPage to toPage as one multi-page TIFF; this stub throws
			// unless the two are equal.
			if (toPage != fromPage) {
				throw new NotSupportedException("one page a TIFF");
			}
			Process(document.Pages[fromPage], output);
		}

		internal override void Write(Bitmap bitmap, Stream output) {
			bitmap.Save(output, ImageFormat.Tiff);
		}
	}
}

namespace Aspose.Pdf.Facades {
	public class PdfFileInfo {
		public bool HasOpenPassword { get; }

		// A file that PdfPig cannot open without a password has an open password.
		public PdfFileInfo(string path) {
			try {
				PdfDocument.Open(path).Dispose();
			} catch (PdfDocumentEncryptedException) {
				HasOpenPassword = true;
			}
		}

		public void Close() {
		}
	}
}

namespace Aspose.Pdf.Text {
	public class TextAbsorber {
		public string Text { get; private set; } = "";

		internal void Visit(Page page) {
			Text += page.Text + Environment.NewLine;
		}
	}
}

namespace Aspose.Pdf.Optimization {
	public class ImageCompressionOptions {
		public bool CompressImages, ResizeImages;
		public int ImageQuality, MaxResolution;
	}

	public class OptimizationOptions {
		/// <summary>
		/// RemoveUnusedObjects and RemoveUnusedStreams are never read here, while Aspose drops
		/// unused objects and streams when they are set.
		/// </summary>
		public bool LinkDuplcateStreams, RemoveUnusedObjects, RemoveUnusedStreams;
		public ImageCompressionOptions ImageCompressionOptions = new ImageCompressionOptions();
	}

	// Re-encodes each JPEG (DCTDecode) stream at the given quality as the document is written.
	internal class CompressingTokenWriter : TokenWriter {
		private readonly int m_quality;

		internal CompressingTokenWriter(int quality) {
			m_quality = quality;
		}

		protected override void WriteStream(StreamToken streamToken, Stream outputStream) {
			if (streamToken.StreamDictionary.TryGet(NameToken.Filter, out NameToken filter) && filter == NameToken.DctDecode) {
				using (Bitmap bitmap = new Bitmap(new MemoryStream(streamToken.Data.ToArray()))) {
					MemoryStream jpeg = new MemoryStream();
					Devices.JpegDevice.Save(bitmap, jpeg, m_quality);
					streamToken = new StreamToken(streamToken.StreamDictionary.With(NameToken.Length, new NumericToken(jpeg.Length)), jpeg.ToArray());
				}
			}
			base.WriteStream(streamToken, outputStream);
		}
	}
}
