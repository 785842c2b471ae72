/*
 * Plain data: the constructor stores its four arguments in public fields, start and end as
 * range_start and range_end.
 */
namespace PDFHelper {
	// 待合并的PDF文件及其页码范围
	public class MergeParam {
		public string filePath;
		public string password;
		public int range_start;
		public int range_end;

		public MergeParam(string filePath, string password, int start, int end) {
			this.filePath = filePath;
			this.password = password;
			range_start = start;
			range_end = end;
		}
	}
}
