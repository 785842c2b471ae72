// Stand-in for Aspose.Cells: only the members PdfConvert.cs calls. Office.cs hands the work to
// msoffcrypto-tool (encryption) and LibreOffice (conversion); NPOI counts the worksheets.
// AllColumnsInOnePagePerSheet is kept only.
using NPOI.SS.UserModel;

namespace Aspose.Cells {
	public static class FileFormatUtil {
		public static Words.FileFormatInfo DetectFileFormat(string path) {
			return Words.FileFormatUtil.DetectFileFormat(path);
		}
	}

	public class LoadOptions {
		public string Password;
	}

	public class PdfSaveOptions {
		public bool AllColumnsInOnePagePerSheet, OnePagePerSheet;
	}

	public class WorksheetCollection {
		public int Count { get; internal set; }
	}

	public class Workbook {
		private readonly string m_file;

		// A .xls or .xlsx, decrypted with the options' password when it is encrypted.
		public Workbook(string path, LoadOptions options) {
			m_file = Office.Open(path, options.Password, "xl/workbook.xml", "Workbook", "Book");
		}

		public WorksheetCollection Worksheets {
			get {
				IWorkbook book = WorkbookFactory.Create(m_file);
				WorksheetCollection sheets = new WorksheetCollection { Count = book.NumberOfSheets };
				book.Close();
				return sheets;
			}
		}

		public void Save(string path, PdfSaveOptions options) {
			Office.Save(m_file, options.OnePagePerSheet ? "pdf:calc_pdf_Export:{\"SinglePageSheets\":{\"type\":\"boolean\",\"value\":\"true\"}}" : "pdf", path);
		}
	}
}
