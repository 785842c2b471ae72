/*
 * Runs the library once on a PDF: prints each progress report and what IsPdfEncrypt and
 * GetPageCount return, then converts args[0] to text at args[1] and exits with Convert's result.
 */
using System;
using PDFHelper;

// What a calling script does: example.exe <pdf> <text output>
class Program {
	static int Main(string[] args) {
		PdfConvert convert = new PdfConvert(Guid.NewGuid().ToString());
		convert.setProgressCallback((guid, value, maxValue) => Console.WriteLine(guid + ": " + value + "/" + maxValue));
		Console.WriteLine("IsPdfEncrypt: " + convert.IsPdfEncrypt(args[0]));
		Console.WriteLine("GetPageCount: " + convert.GetPageCount(args[0], ""));
		// 10: text
		int result = convert.Convert(10, 0, "", args[0], args[1], 0, 0);
		Console.WriteLine("Convert: " + result);
		return result;
	}
}
