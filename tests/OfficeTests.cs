/*
 * Exercises the Office side of PdfConvert against locked, plain and missing files from the test
 * data folder, checking the integer codes its methods return and the files its conversions write.
 * Detection returns 1 for an encrypted file, 0 for a plain one and -1 when the file is absent.
 * Password checks return 0 on success, -2 for a wrong password and -1 for a file of the wrong
 * kind. Conversion outputs are read back through Data helpers.
 */
using Xunit;

namespace PDFHelper.Tests {
	public class OfficeTests {
		[Fact]
		public void IsEncrypted() {
			PdfConvert convert = new PdfConvert("t");
			// Only the legacy binary formats have locked samples, so the zip-based formats are
			// checked only as unencrypted.
			Assert.Equal(1, convert.IsWordEncrypt(Data.Path("locked.doc")));
			Assert.Equal(1, convert.IsExcelEncrypt(Data.Path("locked.xls")));
			Assert.Equal(0, convert.IsWordEncrypt(Data.Path("sample.docx")));
			Assert.Equal(0, convert.IsWordEncrypt(Data.Path("sample.doc")));
			Assert.Equal(0, convert.IsExcelEncrypt(Data.Path("sample.xlsx")));
			Assert.Equal(0, convert.IsExcelEncrypt(Data.Path("sample.xls")));
			Assert.Equal(0, convert.IsPptEncrypt(Data.Path("sample.pptx")));
			Assert.Equal(0, convert.IsPptEncrypt(Data.Path("sample.ppt")));
			Assert.Equal(-1, convert.IsWordEncrypt(Data.Path("missing.doc")));
			Assert.Equal(-1, convert.IsExcelEncrypt(Data.Path("missing.xls")));
			Assert.Equal(-1, convert.IsPptEncrypt(Data.Path("missing.ppt")));
		}

		[Fact]
		public void VerifyPasswords() {
			PdfConvert convert = new PdfConvert("t");
			Assert.Equal(0, convert.VerifyWordPassword(Data.Path("locked.doc"), Data.Password));
			Assert.Equal(-2, convert.VerifyWordPassword(Data.Path("locked.doc"), "wrong"));
			// An unencrypted file passes with an empty password.
			Assert.Equal(0, convert.VerifyWordPassword(Data.Path("sample.docx"), ""));
			// A PDF handed to the Word check yields -1 rather than -2, so a wrong file type is
			// told apart from a wrong password.
			Assert.Equal(-1, convert.VerifyWordPassword(Data.Path("sample.pdf"), ""));
			Assert.Equal(0, convert.VerifyExcelPassword(Data.Path("locked.xls"), Data.Password));
			Assert.Equal(-2, convert.VerifyExcelPassword(Data.Path("locked.xls"), "wrong"));
			Assert.Equal(0, convert.VerifyExcelPassword(Data.Path("sample.xlsx"), ""));
			Assert.Equal(-1, convert.VerifyExcelPassword(Data.Path("sample.docx"), ""));
			Assert.Equal(0, convert.VerifyPptPassword(Data.Path("sample.pptx"), ""));
			Assert.Equal(-1, convert.VerifyPptPassword(Data.Path("sample.xls"), ""));
		}

		[Fact]
		public void PageAndSheetCounts() {
			PdfConvert convert = new PdfConvert("t");
			// Every sample holds two pages, sheets or slides, so each count is 2 whether the file
			// is plain or opened with its password.
			Assert.Equal(2, convert.WordPageCount(Data.Path("sample.docx"), ""));
			Assert.Equal(2, convert.WordPageCount(Data.Path("sample.doc"), ""));
			Assert.Equal(2, convert.WordPageCount(Data.Path("locked.doc"), Data.Password));
			Assert.Equal(2, convert.ExcelSheetCount(Data.Path("sample.xlsx"), ""));
			Assert.Equal(2, convert.ExcelSheetCount(Data.Path("sample.xls"), ""));
			Assert.Equal(2, convert.ExcelSheetCount(Data.Path("locked.xls"), Data.Password));
			Assert.Equal(2, convert.PptPageCount(Data.Path("sample.pptx"), ""));
			Assert.Equal(2, convert.PptPageCount(Data.Path("sample.ppt"), ""));
		}

		[Fact]
		public void OfficeToPdf() {
			string dir = Data.Folder();
			PdfConvert convert = new PdfConvert("t");
			Assert.Equal(0, convert.Word2Pdf(Data.Path("sample.docx"), dir + "docx.pdf", ""));
			Assert.Equal(0, convert.Word2Pdf(Data.Path("locked.doc"), dir + "doc.pdf", Data.Password));
			// Each of the two sheets must land on its own page, because the loop below expects
			// Name on page one and Other sheet on page two.
			Assert.Equal(0, convert.Excel2Pdf(Data.Path("locked.xls"), true, dir + "xls.pdf", Data.Password));
			Assert.Equal(0, convert.Ppt2Pdf(Data.Path("sample.pptx"), dir + "pptx.pdf", ""));
			// Each row names an output file, then a text expected on its first page and a text
			// expected on its second.
			string[][] texts = {
				new[] { "docx.pdf", Data.PageOne, Data.PageTwo },
				new[] { "doc.pdf", Data.PageOne, Data.PageTwo },
				new[] { "xls.pdf", "Name", "Other sheet" },
				new[] { "pptx.pdf", "First slide", "Second slide" }
			};
			foreach (string[] text in texts) {
				string[] pages = Data.PageTexts(dir + text[0]);
				Assert.Equal(2, pages.Length);
				Assert.Contains(text[1], pages[0]);
				Assert.Contains(text[2], pages[1]);
			}
			// A wrong password makes the conversion fail with -1, not the -2 that the verify
			// methods use.
			Assert.Equal(-1, convert.Word2Pdf(Data.Path("locked.doc"), dir + "wrong.pdf", "wrong"));
		}

		[Fact]
		public void DocToDocxAndPptToPptx() {
			string dir = Data.Folder();
			PdfConvert convert = new PdfConvert("t");
			// Outputs go under dir, apart from the Data.Path inputs that share their names.
			Assert.Equal(0, convert.Doc2Docx(Data.Path("sample.doc"), dir + "sample.docx", ""));
			Assert.Equal(0, convert.Doc2Docx(Data.Path("locked.doc"), dir + "locked.docx", Data.Password));
			Assert.Equal(0, convert.Ppt2Pptx(Data.Path("sample.ppt"), dir + "sample.pptx", ""));
			// The converted docx is read from its zip entry, and text from the second page shows
			// the whole body carried over.
			Assert.Contains("Second page", Data.ZipText(dir + "sample.docx", "word/document.xml"));
			Assert.Contains("Second page", Data.ZipText(dir + "locked.docx", "word/document.xml"));
			Assert.Equal(2, Data.SlideCount(dir + "sample.pptx"));
		}
	}
}
