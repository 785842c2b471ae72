// Stand-in for Aspose.Words: only the members PdfConvert.cs calls. Office.cs hands the work to
// msoffcrypto-tool (encryption) and LibreOffice (page layout and conversion).
namespace Aspose.Words {
	public enum SaveFormat {
		Pdf,
		Docx
	}

	// Also what Aspose.Cells.FileFormatUtil returns.
	public class FileFormatInfo {
		public bool IsEncrypted { get; internal set; }
	}

	public static class FileFormatUtil {
		public static FileFormatInfo DetectFileFormat(string path) {
			return new FileFormatInfo { IsEncrypted = Office.IsEncrypted(path) };
		}
	}

	public class Document {
		private readonly string m_file;

		// A .doc or .docx, decrypted with the options' password when it is encrypted.
		public Document(string path, Loading.LoadOptions options) {
			m_file = Office.Open(path, options.Password, "word/document.xml", "WordDocument");
		}

		public int PageCount => Office.PageCount(m_file);

		public void Save(string path, SaveFormat format) {
			Office.Save(m_file, format == SaveFormat.Pdf ? "pdf" : "docx", path);
		}
	}
}

namespace Aspose.Words.Loading {
	public class LoadOptions {
		public string Password;

		public LoadOptions(string password) {
			Password = password;
		}
	}
}
