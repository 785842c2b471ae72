/*
 * Shared test fixtures: the sample text and password, paths into the data folder beside the test
 * binaries, fresh temporary folders, and small readers for PDF page text, zip entries, slide
 * counts and leading bytes.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UglyToad.PdfPig;

namespace PDFHelper.Tests {
	static class Data {
		public const string Password = "secret";
		// The text of sample.pdf's pages (and locked.pdf's, sample.docx's, sample.doc's).
		public const string PageOne = "Sample document, page one.";
		public const string PageTwo = "Second page of the sample.";

		/// <summary>
		/// Files are looked up in a data folder under the test's base directory, so they must sit
		/// next to the built tests.
		/// </summary>
		public static string Path(string name) {
			return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
		}

		// A new empty folder, its path ending with a separator.
		public static string Folder() {
			string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// The trailing slash lets tests append file names with plain string concatenation.
			return dir + "/";
		}

		// The text of each page, read back with PdfPig.
		public static string[] PageTexts(string pdf, string password = "") {
			using (PdfDocument doc = PdfDocument.Open(pdf, new ParsingOptions { Password = password })) {
				return doc.GetPages().Select(page => page.Text).ToArray();
			}
		}

		public static string ZipText(string file, string entry) {
			using (ZipArchive zip = ZipFile.OpenRead(file)) {
				return new StreamReader(zip.GetEntry(entry).Open()).ReadToEnd();
			}
		}

		public static int SlideCount(string pptx) {
			using (ZipArchive zip = ZipFile.OpenRead(pptx)) {
				// Only ppt/slides/slideN.xml parts count; relationship parts sit under
				// ppt/slides/_rels/ and so fail the prefix test.
				return zip.Entries.Count(entry => entry.FullName.StartsWith("ppt/slides/slide") && entry.FullName.EndsWith(".xml"));
			}
		}

		public static byte[] Head(string file, int count) {
			// The whole file is read, and a file shorter than count gives fewer bytes.
			return File.ReadAllBytes(file).Take(count).ToArray();
		}
	}
}
