// Stand-in for Aspose.Slides: only the members PdfConvert.cs calls. Office.cs hands the work to
// msoffcrypto-tool (encryption) and LibreOffice (slide count and conversion).
namespace Aspose.Slides {
	public class PresentationInfo {
		public bool IsPasswordProtected { get; internal set; }
	}

	public class PresentationFactory {
		public static PresentationFactory Instance { get; } = new PresentationFactory();

		public PresentationInfo GetPresentationInfo(string path) {
			return new PresentationInfo { IsPasswordProtected = Office.IsEncrypted(path) };
		}
	}

	public class LoadOptions {
		public string Password;
	}

	public class SlideCollection {
		public int Count { get; internal set; }
	}

	public class Presentation {
		private readonly string m_file;

		// A .ppt or .pptx, decrypted with the options' password when it is encrypted.
		public Presentation(string path, LoadOptions options) {
			m_file = Office.Open(path, options.Password, "ppt/presentation.xml", "PowerPoint Document");
		}

		public SlideCollection Slides => new SlideCollection { Count = Office.PageCount(m_file) };

		public void Save(string path, Export.SaveFormat format) {
			Office.Save(m_file, format == Export.SaveFormat.Pdf ? "pdf" : "pptx", path);
		}
	}
}

namespace Aspose.Slides.Export {
	public enum SaveFormat {
		Pdf,
		Pptx
	}
}
