/*
 * Static helpers that trim a loaded Aspose.Pdf document to a page range, and that handle paths for
 * output file names and folders.
 */
using System.IO;

namespace PDFHelper {
	public static class Tools {
		// 只保留页码范围start..end; 超出范围的起始页取第一页, 终止页取最后一页
		public static void handleRanges(ref Aspose.Pdf.Document doc, int start, int end) {
			int count = doc.Pages.Count;
			if (start < 1 || start > count) {
				start = 1;
			}
			// With 5 pages, start 0 and end 3 give pages 1 to 3, and start 4 with end 2 gives
			// pages 4 to 5.
			if (end < start || end > count) {
				end = count;
			}
			if (start == 1 && end == count) {
				return;
			}
			Aspose.Pdf.Document ranged = new Aspose.Pdf.Document();
			for (int i = start; i <= end; i++) {
				ranged.Pages.Insert(ranged.Pages.Count + 1, doc.Pages[i]);
			}
			doc = ranged;
		}

		// 不含目录和扩展名的文件名
		public static string GetPathFileName(string path) {
			return Path.GetFileNameWithoutExtension(path);
		}

		// 创建存放filePath的目录; "\\"也作分隔符
		public static void CreateDirIfNotExist(string filePath) {
			Directory.CreateDirectory(Path.GetDirectoryName(filePath.Replace('\\', '/')));
		}
	}
}
