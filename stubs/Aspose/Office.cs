// Stand-in helper shared by the Aspose.Pdf, Words, Cells and Slides stand-ins (not part of those
// libraries): runs msoffcrypto-tool for Office encryption and LibreOffice (soffice) to convert files.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using NPOI.POIFS.FileSystem;
using UglyToad.PdfPig;

namespace Aspose {
	internal static class Office {
		// A fresh temporary folder each call, so that runs side by side never share one.
		internal static string TempDir() {
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		// Runs a tool to its end; output gets all that it printed.
		internal static int Run(string tool, string arguments, out string output) {
			ProcessStartInfo info = new ProcessStartInfo(tool, arguments) {
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};
			using (Process process = Process.Start(info)) {
				Task<string> error = process.StandardError.ReadToEndAsync();
				output = process.StandardOutput.ReadToEnd() + error.Result;
				process.WaitForExit();
				return process.ExitCode;
			}
		}

		internal static string Quote(string argument) {
			return "\"" + argument.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}

		internal static bool IsEncrypted(string file) {
			if (!File.Exists(file)) {
				throw new FileNotFoundException("file not found: " + file, file);
			}
			return Run("msoffcrypto-tool", "-t " + Quote(file), out _) == 0;
		}

		// The file to read: a decrypted temporary copy when it is encrypted. It must hold zipEntry
		// (Office Open XML) or one of oleStreams (the binary formats), else it is of another kind.
		internal static string Open(string file, string password, string zipEntry, params string[] oleStreams) {
			if (IsEncrypted(file)) {
				string copy = Path.Combine(TempDir(), Path.GetFileName(file));
				if (Run("msoffcrypto-tool", "-p " + Quote(password ?? "") + " " + Quote(file) + " " + Quote(copy), out string output) != 0) {
					if (output.Contains("InvalidKeyError")) {
						throw new Pdf.InvalidPasswordException("wrong password: " + file);
					}
					throw new IOException(output);
				}
				file = copy;
			}
			using (FileStream stream = File.OpenRead(file)) {
				if (stream.ReadByte() == 'P') {
					stream.Position = 0;
					using (ZipArchive zip = new ZipArchive(stream)) {
						if (zip.GetEntry(zipEntry) != null) {
							return file;
						}
					}
				} else {
					stream.Position = 0;
					DirectoryNode root = new POIFSFileSystem(stream).Root;
					if (Array.Exists(oleStreams, root.HasEntry)) {
						return file;
					}
				}
			}
			throw new InvalidDataException("not a file of this kind: " + file);
		}

		// LibreOffice converts file to format ("ext" or "ext:filter:options") in a fresh folder;
		// returns the path of what it wrote.
		internal static string Convert(string file, string format, string inputFilter = null) {
			string dir = TempDir();
			string filter = inputFilter == null ? "" : "--infilter=" + Quote(inputFilter) + " ";
			Run("soffice", "--headless -env:UserInstallation=file://" + dir + "/profile " + filter
				+ "--convert-to " + Quote(format) + " --outdir " + Quote(dir) + " " + Quote(file), out string output);
			string result = Path.Combine(dir, Path.GetFileNameWithoutExtension(file) + "." + format.Split(':')[0]);
			if (!File.Exists(result)) {
				throw new IOException("LibreOffice wrote no " + format + " of " + file + ": " + output);
			}
			return result;
		}

		internal static void Save(string file, string format, string path, string inputFilter = null) {
			File.Copy(Convert(file, format, inputFilter), path, true);
		}

		// The pages LibreOffice lays the file out on.
		internal static int PageCount(string file) {
			using (PdfDocument pdf = PdfDocument.Open(Convert(file, "pdf"))) {
				return pdf.NumberOfPages;
			}
		}
	}
}
