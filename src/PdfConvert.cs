/*
 * Wraps the Aspose PDF, Words, Slides and Cells libraries in one class. It checks documents for
 * passwords, counts pages, converts PDFs to office, image, TIFF, HTML and text output, merges,
 * splits, compresses and pulls images out of PDFs, and turns Word, Excel, PowerPoint and image
 * files into PDF. Most public operations do their work inside a try block, print the exception
 * message and return a negative integer code instead of throwing. Progress flows through
 * ProgressHandle and ImageProgressHandle to the optional callbacks, tagged with the guid given to
 * the constructor. Merge and Image2Pdf read lists filled beforehand by AddMergeParam and
 * AddImages, and per-instance state such as the retry counter, the progress peak and the queued
 * lists carries over between calls on the same object.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.IO;

namespace PDFHelper {
	public class PdfConvert {
		/// <summary>
		/// 文件格式
		/// </summary>
		enum formats {
			/// <summary>
			/// Convert compares its int format argument against these values cast to int. Callers
			/// pass 2–3 for Word, 4–5 for PowerPoint, 6–7 for Excel, 8 for TIFF, 9 for HTML, 10 for
			/// text and 11–14 for PNG, JPG, GIF and BMP.
			/// </summary>
			OUT_NONE = -1, // 未知格式

			OUT_PDF = 1,  // 输出为PDF格式

			OUT_DOC,  // 输出为doc

			OUT_DOCX, // 输出为.docx

			OUT_PPT,  // 输出为ppt

			OUT_PPTX, // 输出为pptx

			OUT_XLS,  // 输出为xls

			OUT_XLSX, // 输出为xlsx

			OUT_TIF,  // 输出为tif

			OUT_HTML, // 输出html格式

			OUT_TEXT, // 输出为文本

			OUT_PNG,  // 输出为PNG

			OUT_JPG,  // 输出为jpg

			OUT_GIF,  // 输出为gif

			OUT_BMP   // 输出为bmp
		}

		/// <summary>
		/// Codes for the img_format argument of Extract: 0 is PNG, 1 is JPEG and 2 is BMP. Any
		/// other value keeps the PNG default set there.
		/// </summary>
		enum image_format {
			fmt_png = 0,
			fmt_jpg,
			fmt_bmp,
		}

		// [应用-格式-模式]
		enum options {
			/// <summary>
			/// Option codes 0–10 are shared by Convert and Compress. Each branch checks only the
			/// codes that apply to it and treats every other value as its default.
			/// </summary>
			OPTIONS_NONE = 0,
			EASY_EDIT,           // pdf转word-易编辑
			EASY_LAYOUT,         // pdf转word-易排版
			SINGLE_SHEET,        // pdf转excel单工作表
			MULTI_SHEET,         // pdf转excel多工作表
			RESOLUTION_HIGH,     // 图片提取高画质
			RESOLUTION_STANDARD, // 图片提取标画质
			RESOLUTION_LOW,      // 图片提取低画质
			COMPRESS_QUALITY,    // pdf压缩画质优先
			COMPRESS_STANDARD,   // pdf压缩平衡模式
			COMPRESS_SIZE,       // pdf压缩体积优先
		}

		/// <summary>
		/// Sources queued by AddMergeParam for Merge. The list is created on the first add and only
		/// ever appended to, so entries stay for later Merge calls on the same instance.
		/// </summary>
		private List<MergeParam> m_mergeParam;
		/// <summary>
		/// Tag handed to every callback and prefixed to the retry log lines. It stays empty unless
		/// the guid constructor is used.
		/// </summary>
		private string m_guid = "";
		/// <summary>
		/// Image paths queued by AddImages and consumed in order by Image2Pdf. Like the merge list,
		/// it is only appended to.
		/// </summary>
		private List<string> m_lsImages;
		/// <summary>
		/// Highest progress value reported so far. ProgressHandle only raises it and nothing resets
		/// it, so it persists across operations on this instance.
		/// </summary>
		private int m_nProgressValue;
		private int m_nRetryCount = 10; // 尝试重试次数，以防m_guid异常

		/// <summary>
		/// Receives the guid, the current progress value, which never decreases, and the maximum
		/// for the current stage.
		/// </summary>
		public delegate void ProgressCallback(string guid, int value, int maxValue);
		private ProgressCallback m_progressCallback;

		/// <summary>
		/// startOrend is true just before Merge or Image2Pdf handles a queued file and false once
		/// that file has been added.
		/// </summary>
		public delegate void ImageProgressCallback(string guid, string path, bool startOrend);
		private ImageProgressCallback m_imageProgressCallback;

		//进行C#内存清理的API函数
		[DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
		public static extern int SetProcessWorkingSetSize(IntPtr process, int minSize, int maxSize);
		private void FreePdfMemory(ref Aspose.Pdf.Document doc, bool clear = false) {
		}

		private void FreeWordMemory(ref Aspose.Words.Document doc, bool clear = false) {
		}

		private void FreePptMemory(ref Aspose.Slides.Presentation doc, bool clear = false) {
		}

		private void FreeExcelMemory(ref Aspose.Cells.Workbook doc, bool clear = false) {
		}

		// 设置进度监听
		public void setProgressCallback(ProgressCallback progressCallback) {
			m_progressCallback = progressCallback;
		}
		// 设置图片转换进度监听
		public void setImageProgressCallback(ImageProgressCallback progressCallback) {
			m_imageProgressCallback = progressCallback;
		}
		
		// Aspose的回调有漏洞, 需要对部分格式的progressValue做修正
		private void ProgressHandle(Aspose.Pdf.UnifiedSaveOptions.ProgressEventHandlerInfo eventInfo) {
			// Only TotalProgress events are forwarded; every other Aspose progress event type is
			// dropped here.
			if (eventInfo.EventType == Aspose.Pdf.ProgressEventType.TotalProgress) {
				int maxValue = eventInfo.MaxValue;
				// 针对100的指特殊处理
				// 在word,ppt,excel格式中eventInfo.MaxValue统一为100
				// 但实际上有bug,当total=33%时,eventInfo.Value不会累加
				// 下面针对这个bug进行修复
				if ( maxValue == 100) {
					// A maximum of 100 reaches the callback as 53. For example, value 33 with
					// MaxValue 100 is reported as 33 of 53, while any other maximum passes through
					// unchanged.
					maxValue = maxValue - 47;
				}
				ProgressHandle(m_guid, eventInfo.Value, maxValue); // 输出当前阶段处理进度
			}
		}
		
		/// <summary>
		/// The per-page loops in Convert, Split and Extract call this overload directly, and the
		/// event overload above also ends up here.
		/// </summary>
		private void ProgressHandle(string guid, int value, int maxValue) {
			// 在进度条安装情况下才进行监听计算
			if (m_progressCallback != null) {
				// 进度只能上升,不能下降
				if(m_nProgressValue < value) {
					// Keeps the bar from moving back: if value 3 arrives after 5 was reported, the
					// callback still gets 5. The stored peak is updated only while a callback is
					// set.
					m_nProgressValue = value;
				}

				// 判断是否进度条安装情况下才回调
				m_progressCallback?.Invoke(guid, m_nProgressValue, maxValue);
			}
		}
		
		/// <summary>
		/// Reports the start and end of each file without touching m_nProgressValue. Nothing is
		/// sent unless setImageProgressCallback was called.
		/// </summary>
		private void ImageProgressHandle(string path, bool startOrend) {
			// 在进度条安装情况下才进行监听计算
			if (m_imageProgressCallback != null) {
				// 判断是否进度条安装情况下才回调
				m_imageProgressCallback?.Invoke(m_guid, path, startOrend);
			}
		}

		public PdfConvert(){}

		public PdfConvert(string guid) {
			m_guid = guid;
		}

		/// <summary>
		/// 判断PDF是否加密.
		/// </summary>
		/// <param name="pdfPath">PDF文件路径.</param>
		/// <returns>- 0 pdf未加密 - 1 pdf已加密 - -1 操作异常</returns>
		public int IsPdfEncrypt(string pdfPath) {
			// Returns 1 only when HasOpenPassword is set. Any exception while reading the file
			// info is logged and returns -1, so callers must not read -1 as "unencrypted".
			try {
				// 使用 Aspose.Pdf PdfFileInfo类提取PDF文档信息
				Aspose.Pdf.Facades.PdfFileInfo fileInfo = new Aspose.Pdf.Facades.PdfFileInfo(pdfPath);
				// 检查权限标志，判断文件是否只用用户密码加密
				int nRet = fileInfo.HasOpenPassword ? 1 : 0;
				// 关闭文档
				fileInfo.Close();
				// Close runs only on the success path; if an exception is thrown before it, the
				// catch returns -1 without closing.
				return nRet;
			} catch(Exception e) {
				Console.WriteLine(e.Message);
				return -1;
			}
		}
		
		/// <summary>
		/// 判断Word是否加密.
		/// </summary>
		/// <param name="wordPath">Word文件路径.</param>
		/// <returns>- 0 Word未加密 - 1 Word已加密 - -1 操作异常</returns>
		public int IsWordEncrypt(string wordPath) {
			// Any exception thrown while detecting the format is logged and mapped to -1.
			try {
				// 使用 Aspose.Words FileFormatUtil类提取Word文档信息
				return Aspose.Words.FileFormatUtil.DetectFileFormat(wordPath).IsEncrypted ? 1 : 0;
			} catch(Exception e) {
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// 判断Ppt是否加密.
		/// </summary>
		/// <param name="pptPath">Ppt文件路径.</param>
		/// <returns>- 0 Ppt未加密 - 1 Ppt已加密 - -1 操作异常</returns>
		public int IsPptEncrypt(string pptPath) {
			// Reads only the presentation info. Any exception is logged and returned as -1.
			try {
				// 使用 Aspose.Slides PresentationFactory类提取Ppt文档信息
				return Aspose.Slides.PresentationFactory.Instance.GetPresentationInfo(pptPath).IsPasswordProtected ? 1 : 0;
			} catch(Exception e) {
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// 判断Excel是否加密.
		/// </summary>
		/// <param name="excelPath">Excel文件路径.</param>
		/// <returns>- 0 Excel未加密 - 1 Excel已加密 - -1 操作异常</returns>
		public int IsExcelEncrypt(string excelPath) {
			try {
				// 使用 Aspose.Cells FileFormatUtil类提取Excel文档信息
				return Aspose.Cells.FileFormatUtil.DetectFileFormat(excelPath).IsEncrypted ? 1 : 0;
			} catch(Exception e) {
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// 校验 PDF 访问密码.
		/// </summary>
		/// <param name="filePath">PDF文件路径.</param>
		/// <returns>-2 密码校验错误, -1 文档无法打开, 0 密码校验正确.</returns>
		public int VerifyPdfPassword(string filePath, string password) {
			// 申明 Document类实例
			Aspose.Pdf.Document doc = null;
			try {
				// Successfully constructing the document with this password is taken as the
				// password being correct; the document is not read any further.
				doc = new Aspose.Pdf.Document(filePath, password);
				this.FreePdfMemory(ref doc);
				return 0;
			} catch(Aspose.Pdf.InvalidPasswordException e) {
				// A wrong password surfaces as InvalidPasswordException and maps to -2, while any
				// other load failure maps to -1. In both catches doc may still be null.
				this.FreePdfMemory(ref doc);
				Console.WriteLine(e.Message);
				return -2;
			} catch(Exception e) {
				this.FreePdfMemory(ref doc);
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// 校验 Word 访问密码.
		/// </summary>
		/// <param name="filePath">Word文件路径.</param>
		/// <returns>-2 密码校验错误, -1 文档无法打开, 0 密码校验正确.</returns>
		public int VerifyWordPassword(string filePath, string password) {
			// 申明 Document类实例
			Aspose.Words.Document doc = null;
			try {
				// The password goes into LoadOptions as given, even when it is null or empty. The
				// Excel and PowerPoint checks, by contrast, set it only when it is non-empty.
				Aspose.Words.Loading.LoadOptions loadOption = new Aspose.Words.Loading.LoadOptions(password);
				doc = new Aspose.Words.Document(filePath, loadOption);
				this.FreeWordMemory(ref doc);
				return 0;
			} catch(Aspose.Pdf.InvalidPasswordException e) {
				this.FreeWordMemory(ref doc);
				Console.WriteLine(e.Message);
				return -2;
			} catch(Exception e) {
				this.FreeWordMemory(ref doc);
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// 校验 Excel 访问密码.
		/// </summary>
		/// <param name="filePath">Excel文件路径.</param>
		/// <returns>-2 密码校验错误, -1 文档无法打开, 0 密码校验正确.</returns>
		public int VerifyExcelPassword(string filePath, string password) {
			// 申明 Document类实例
			Aspose.Cells.Workbook excel = null;
			try {
				Aspose.Cells.LoadOptions loadOption = new Aspose.Cells.LoadOptions();
				// Setting Password only for a non-empty value lets files without protection load
				// with default options.
				if (!String.IsNullOrEmpty(password)) {
					// 对有密码的文档进行处理
					loadOption.Password = password;
				}
				excel = new Aspose.Cells.Workbook(filePath, loadOption);
				this.FreeExcelMemory(ref excel);
				return 0;
			} catch(Aspose.Pdf.InvalidPasswordException e) {
				this.FreeExcelMemory(ref excel);
				Console.WriteLine(e.Message);
				return -2;
			} catch(Exception e) {
				this.FreeExcelMemory(ref excel);
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// 校验 Ppt 访问密码.
		/// </summary>
		/// <param name="filePath">Ppt文件路径.</param>
		/// <returns>-2 密码校验错误, -1 文档无法打开, 0 密码校验正确.</returns>
		public int VerifyPptPassword(string filePath, string password) {
			// 申明 Document类实例
			Aspose.Slides.Presentation ppt = null;
			try {
				Aspose.Slides.LoadOptions loadOption = new Aspose.Slides.LoadOptions();
				// Same rule as the Excel check: an empty password leaves LoadOptions untouched.
				if (!String.IsNullOrEmpty(password)) {
					// 对有密码的文档进行处理
					loadOption.Password = password;
				}
				ppt = new Aspose.Slides.Presentation(filePath, loadOption);
				this.FreePptMemory(ref ppt);
				return 0;
			} catch(Aspose.Pdf.InvalidPasswordException e) {
				this.FreePptMemory(ref ppt);
				Console.WriteLine(e.Message);
				return -2;
			} catch(Exception e) {
				this.FreePptMemory(ref ppt);
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// 获取PDF文档总页数.
		/// </summary>
		/// <param name="filePath">原始文件的完整路径.</param>
		/// <param name="password">文档打开密码（非权限密码）.</param>
		/// <returns>页数</returns>
		public int GetPageCount(string filePath, string password) {
			// 申明 Document类实例
			Aspose.Pdf.Document doc = null;
			try {
				doc = new Aspose.Pdf.Document(filePath, password);
				// The count is read before the document is released, so it is still available
				// after FreePdfMemory.
				int nPage = doc.Pages.Count;
				this.FreePdfMemory(ref doc);
				// A document with zero pages is reported as -2, which keeps it apart from -1 for a
				// load failure.
				if (nPage > 0) {
					return nPage;
				} else
				{
					// No page exists in PDF
					return -2;
				}
			} catch(Exception e) {
				this.FreePdfMemory(ref doc);
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// PDF转office,手动释放内存
		/// 需要事先调PDF校验接口,识别结果值<=0
		/// 才可以使用该转换接口.
		/// </summary>
		/// <param name="format">- 文件格式输出格式:word=(2-doc 3-docx),excel=(6-xls 7-xlsx),ppt=(4-ppt 5-pptx),PDF=1,tif=8,图片=(11-png 12-jpg 13-gif 14-bmp),html=9,text=10.</param>
		/// <param name="option">- "应用-格式-模式"
		/// word（1-可编辑 2-易排版）excel（3-单个工作表 4-多工作表）
		/// 图片 （5-高品质 6-标准 7-低品质）
		/// pdf压缩(8-画质优先 9-平衡模式 10-体积优先).</param>
		/// <param name="password">pdf源文件打开密码（非权限密码）.</param>
		/// <param name="srcPath">原始文件的完整路径.</param>
		/// <param name="outPath">转换后的文件完整路径.</param>
		/// <param name="range_start">转换页码范围:起始页码.</param>
		/// <param name="range_end">转换页码范围:终止页码.</param>
		/// <returns> - 返回 "-1 操作异常/-2 转换失败 0 转成功".</returns>
		public int Convert(int format, int option, string password, string srcPath, string outPath, int range_start, int range_end) {
			// 申明 Document类实例
			Aspose.Pdf.Document doc = null;
			try {
				// Every branch shares this load, so a wrong password throws here and the method
				// returns -1.
				doc = new Aspose.Pdf.Document(srcPath, password);
				// handleRanges gets the document by ref before any branch runs. Every later
				// doc.Pages use, including the per-page loops, sees the document as that call
				// leaves it.
				Tools.handleRanges(ref doc, range_start, range_end);
				// The branch is picked by the integer format. Code 1 and any value not listed fall
				// through to the final else, which returns -2.
				if (format == (int)formats.OUT_DOC || format == (int)formats.OUT_DOCX) {
					Aspose.Pdf.DocSaveOptions docSaveOption = new Aspose.Pdf.DocSaveOptions {
						RecognizeBullets = true,
						RelativeHorizontalProximity = 2.5f // 坐标偏差N像素情况下，文本段落合并
					};
					// IgnoreCorruptedObjects is set only when the target is the legacy .doc
					// format.
					if (format == (int)formats.OUT_DOC) {
						docSaveOption.Format = Aspose.Pdf.DocSaveOptions.DocFormat.Doc;
						doc.IgnoreCorruptedObjects = true;
					} else {
						docSaveOption.Format = Aspose.Pdf.DocSaveOptions.DocFormat.DocX;
					}
					// Only option 1 selects Flow recognition; option 2 and every other value,
					// including 0, get Textbox mode.
					if (option == (int)options.EASY_EDIT) {
						docSaveOption.Mode = Aspose.Pdf.DocSaveOptions.RecognitionMode.Flow;
					} else {
						docSaveOption.Mode = Aspose.Pdf.DocSaveOptions.RecognitionMode.Textbox;
					}
					
					// Save progress is routed through the event overload, which applies the
					// 100-to-53 adjustment.
					docSaveOption.CustomProgressHandler = new Aspose.Pdf.UnifiedSaveOptions.ConversionProgressEventHandler(ProgressHandle);

					// The retry counter is shared by the instance and decremented before each
					// attempt, so one instance gets at most 9 attempts over its whole life across
					// all Convert calls. When it reaches zero the save is skipped and the method
					// returns -1.
					while (--this.m_nRetryCount > 0) {
						// Only NullReferenceException is retried. Any other exception leaves the
						// loop, and the method, through the outer catch with -1.
						try {
							doc.Save(outPath, docSaveOption);
							break;
						} catch(System.NullReferenceException e) {
							Console.WriteLine(m_guid + ":" + e.Message + ",m_nRetryCount=" + m_nRetryCount);
						}
					}
					if (this.m_nRetryCount <= 0) {
						throw new Exception(m_guid + ":not saved,m_nRetryCount=" + m_nRetryCount);
					}
				} else if (format == (int)formats.OUT_PPT || format == (int)formats.OUT_PPTX) {
					// Codes 4 and 5 both arrive here and use the same PptxSaveOptions. This save
					// draws on the same instance-wide retry counter as the other branches.
					Aspose.Pdf.PptxSaveOptions pptOption = new Aspose.Pdf.PptxSaveOptions {
						CustomProgressHandler = new Aspose.Pdf.UnifiedSaveOptions.ConversionProgressEventHandler(ProgressHandle)
					};

					while (--this.m_nRetryCount > 0) {
						try {
							doc.Save(outPath, pptOption);
							break;
						} catch(System.NullReferenceException e) {
							Console.WriteLine(m_guid + ":" + e.Message + ",m_nRetryCount=" + m_nRetryCount);
						}
					}
					if (this.m_nRetryCount <= 0) {
						throw new Exception(m_guid + ":not saved,m_nRetryCount=" + m_nRetryCount);
					}
				} else if (format == (int)formats.OUT_XLS || format == (int)formats.OUT_XLSX) {
					// Code 6 writes XML Spreadsheet 2003 and code 7 writes XLSX. Only option 3
					// minimizes the number of worksheets; option 4 and any other value give
					// multiple sheets.
					Aspose.Pdf.ExcelSaveOptions xlsOption = new Aspose.Pdf.ExcelSaveOptions {
						ConversionEngine = Aspose.Pdf.ExcelSaveOptions.ConversionEngines.TextHeuristic,
						Format = (format == (int)formats.OUT_XLS) ? Aspose.Pdf.ExcelSaveOptions.ExcelFormat.XMLSpreadSheet2003 : Aspose.Pdf.ExcelSaveOptions.ExcelFormat.XLSX,
						MinimizeTheNumberOfWorksheets = (option == (int)options.SINGLE_SHEET) // false:转成多个工作表
					};

					while (--this.m_nRetryCount > 0) {
						try {
							doc.Save(outPath, xlsOption);
							break;
						} catch(System.NullReferenceException e) {
							Console.WriteLine(m_guid + ":" + e.Message + ",m_nRetryCount=" + m_nRetryCount);
						}
					}
					if (this.m_nRetryCount <= 0) {
						throw new Exception(m_guid + ":not saved,m_nRetryCount=" + m_nRetryCount);
					}
				} else if (format == (int)formats.OUT_TIF) {
					// Create Resolution object
					Aspose.Pdf.Devices.Resolution resolution = new Aspose.Pdf.Devices.Resolution(150);
					// Create TiffDevice with defined specifications
					Aspose.Pdf.Devices.TiffSettings tif_option = new Aspose.Pdf.Devices.TiffSettings {
						Compression = Aspose.Pdf.Devices.CompressionType.None,
						Depth = Aspose.Pdf.Devices.ColorDepth.Default,
						Shape = Aspose.Pdf.Devices.ShapeType.Portait,
						SkipBlankPages = false
					};
					// Create TiffDevice with defined specifications
					Aspose.Pdf.Devices.TiffDevice tiffDevice = new Aspose.Pdf.Devices.TiffDevice(resolution, tif_option);
					// Convert a particular page and save the image to stream

					for (int pageCount = 1; pageCount <= doc.Pages.Count; pageCount++) {
						// Renders at 150 dpi, uncompressed, keeping blank pages, one file per
						// page. Each name joins outPath, Tools.GetPathFileName(srcPath), an
						// underscore and the 1-based page number with no separator added, so page
						// 3 ends in "_3.tif".
						string real_outPath = outPath + Tools.GetPathFileName(srcPath) + "_" + pageCount + ".tif";
						// Runs before the stream is opened with FileMode.Create, which overwrites
						// any existing file of the same name.
						Tools.CreateDirIfNotExist(real_outPath);
						using (System.IO.FileStream imageStream = new System.IO.FileStream(real_outPath, System.IO.FileMode.Create)) {
							// Passing the same number as both start and end renders exactly one
							// page into this stream.
							tiffDevice.Process(doc, pageCount, pageCount, imageStream);
							imageStream.Close();
						}
						// Progress is page index over page count, for example 2 of 10 after the
						// second file. This path bypasses the event adjustment.
						ProgressHandle(m_guid, pageCount, doc.Pages.Count);
					}
				} else if (format == (int)formats.OUT_TEXT) {
					// Create a text absorber object
					Aspose.Pdf.Text.TextAbsorber textAbsorber = new Aspose.Pdf.Text.TextAbsorber();
					// Accept the absorber for all pages
					doc.Pages.Accept(textAbsorber);
					// Get the extracted text from text absorber
					string extractedText = textAbsorber.Text;

					// Create a writer and open the file
					System.IO.StreamWriter tw = new System.IO.StreamWriter(outPath);

					// Write the text to the file
					tw.WriteLine(extractedText);

					// Close the stream
					tw.Close();
				} else if (format == (int)formats.OUT_HTML) {
					Aspose.Pdf.HtmlSaveOptions htmlOption = new Aspose.Pdf.HtmlSaveOptions();
					htmlOption.CustomProgressHandler = new Aspose.Pdf.UnifiedSaveOptions.ConversionProgressEventHandler(ProgressHandle);
					// HTML uses default options apart from the progress handler, and it shares the
					// instance-wide retry counter.
					while (--this.m_nRetryCount > 0) {
						try {
							doc.Save(outPath, htmlOption);
							break;
						} catch(System.NullReferenceException e) {
							Console.WriteLine(m_guid + ":" + e.Message + ",m_nRetryCount=" + m_nRetryCount);
						}
					}
					if (this.m_nRetryCount <= 0) {
						throw new Exception(m_guid + ":not saved,m_nRetryCount=" + m_nRetryCount);
					}
				} else if (format == (int)formats.OUT_PNG || format == (int)formats.OUT_JPG 
					|| format == (int)formats.OUT_GIF || format == (int)formats.OUT_BMP) {

					// Create Resolution object
					Aspose.Pdf.Devices.Resolution resolution = new Aspose.Pdf.Devices.Resolution(300);
					// 对图片进行分辨率处理
					if (option == (int)options.RESOLUTION_STANDARD) {
						// Option 6 lowers both axes to 150 dpi and option 7 to 72. Option 5 and
						// every other value keep 300.
						resolution.X = 150;
						resolution.Y = 150;
					} else if (option == (int)options.RESOLUTION_LOW) {
						resolution.X = 72;
						resolution.Y = 72;
					}

					string suffix = ".png";
					// PNG is the default device. The switch below replaces it for codes 12, 13 and
					// 14, with JPEG quality fixed at 85.
					Aspose.Pdf.Devices.ImageDevice imageDevice = new Aspose.Pdf.Devices.PngDevice(resolution);
					switch (format) {
						case (int)formats.OUT_JPG:
							suffix = ".jpg";
							imageDevice = new Aspose.Pdf.Devices.JpegDevice(resolution, 85);
							break;
						case (int)formats.OUT_GIF:
							suffix = ".gif";
							imageDevice = new Aspose.Pdf.Devices.GifDevice(resolution);
							break;
						case (int)formats.OUT_BMP:
							suffix = ".bmp";
							imageDevice = new Aspose.Pdf.Devices.BmpDevice(resolution);
							break;
					}
					for(int pageCount = 1; pageCount <= doc.Pages.Count; pageCount++) {
						// Uses the same naming scheme as the TIFF branch, with the chosen suffix.
						// Pages are rendered one at a time from the 1-based doc.Pages.
						string real_outPath = outPath + Tools.GetPathFileName(srcPath) + "_" + pageCount + suffix;
						Tools.CreateDirIfNotExist(real_outPath);
						using (System.IO.FileStream stream = new FileStream(real_outPath, System.IO.FileMode.Create)) {
							imageDevice.Process(doc.Pages[pageCount], stream);
							stream.Close();
						}
						ProgressHandle(m_guid, pageCount, doc.Pages.Count);
					}
				} else {
					// An unknown format still releases the document before returning -2.
					this.FreePdfMemory(ref doc, true);
					Console.WriteLine("unknown format," + format);
					return -2;
				}
				// Every successful branch reaches this point, and it passes clear as true, unlike
				// the error path.
				this.FreePdfMemory(ref doc, true);
				return 0;
			} catch(Exception e) {
				this.FreePdfMemory(ref doc);
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// Add PDF Paramater.
		/// </summary>
		/// <param name="filePath">PDF相对路径.</param>
		/// <param name="password">打开PDF的文档密码(非权限密码).</param>
		/// <param name="start">指定开始页码.</param>
		/// <param name="end">指定结束页码.</param>
		public void AddMergeParam(string filePath, string password, int start, int end) {
			// The list is created lazily, and entries are kept in call order, which is the order
			// Merge joins them in.
			if (m_mergeParam == null) {
				m_mergeParam = new List<MergeParam>();
			}
			m_mergeParam.Add(new MergeParam(filePath, password, start, end));
		}

		/// <summary>
		/// PDF合并 手动释放内存
		/// 需要事先均按校验过了,避免脚本崩溃.
		/// 待合并的文件需事先通过AddMergeParam添加.
		/// </summary>
		/// <param name="outPath">合并后的PDF文件完整路径.</param>
		/// <returns>返回 "-1-合并失败/0-合并成功".</returns>
		public int Merge(string outPath) {
			// 申明 Document类实例
			Aspose.Pdf.Document doc = null;
			try {
				// Starts from an empty document and appends each queued source's pages in list
				// order.
				doc = new Aspose.Pdf.Document();
				// If AddMergeParam was never called the list is null, so the foreach throws and
				// the method returns -1.
				foreach(MergeParam merge in m_mergeParam) {
					ImageProgressHandle(merge.filePath, true);
					// Each source is opened with its own password, and handleRanges is applied to
					// that source before its pages are copied.
					Aspose.Pdf.Document doc1 = new Aspose.Pdf.Document(merge.filePath, merge.password);
					Tools.handleRanges(ref doc1, merge.range_start, merge.range_end);
					// Inserting at Count + 1 appends after the pages already collected. For
					// example, after a 3-page first file, the next file's first page lands at
					// position 4.
					doc.Pages.Insert(doc.Pages.Count + 1, doc1.Pages);
					ImageProgressHandle(merge.filePath, false);
				}

				// Nothing is written until every source has loaded, so one failing file means no
				// output and a return of -1.
				doc.Save(outPath);

				this.FreePdfMemory(ref doc);
				return 0;
			} catch(Exception e) {
				this.FreePdfMemory(ref doc);
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// PDF按指定页拆分,手动释放内存.
		/// 需要事先均按校验过了,避免脚本崩溃.
		/// </summary>
		/// <param name="pdfPath">待处理的PDF文件绝对路径.</param>
		/// <param name="password">打开PDF的文档密码(非权限密码).</param>
		/// <param name="outPath">输出目录.</param>
		/// <param name="ranges">按逗号分隔的页码或页码范围,如"1,3-5".</param>
		/// <param name="range_start">转换起始页码.</param>
		/// <param name="range_end">转换终止页码.</param>
		/// <returns>-1 操作异常 0 拆分成功.</returns>
		public int Split(string pdfPath, string password, string outPath, string ranges, int range_start, int range_end) {
			// 申明 Document类实例
			Aspose.Pdf.Document doc = null;
			try {
				doc = new Aspose.Pdf.Document(pdfPath, password);

				// The ranges string is read against the document as handleRanges leaves it, so its
				// page numbers index that document.
				Tools.handleRanges(ref doc, range_start, range_end);
				// "1,3-5" produces two files in outPath, joined with a backslash: 1.pdf with page
				// 1, and 3-5.pdf with pages 3 to 5.
				string[] splitRanges = ranges.Split(',');
				int current = 1;
				// max, the number of comma-separated entries, is the progress maximum; current
				// counts finished files.
				int max = splitRanges.Length;
				foreach(string key in splitRanges) {
					// Only the first two parts after splitting on the dash are read. A non-numeric
					// part throws FormatException and ends the method with -1, and files written
					// before that point stay on disk.
					string[] keyArray = key.Split('-');
					int rangeOne = 1;
					int rangeTwo = 1;
					// 指定页码
					if(keyArray.Length == 1) {
						rangeOne = rangeTwo = System.Convert.ToInt32(keyArray[0]);
					}
					// 指定范围
					else {
						// If rangeOne is greater than rangeTwo, the loop below copies no pages.
						rangeOne = System.Convert.ToInt32(keyArray[0]);
						rangeTwo = System.Convert.ToInt32(keyArray[1]);
					}
					// 拆分成多个文件的情况下,存放到输出目录
					string real_outPath = outPath + "\\" + key + ".pdf";
					// The entry text is used verbatim as the file name, so a space in "1, 3"
					// becomes part of " 3.pdf" even though the number still parses.
					Tools.CreateDirIfNotExist(real_outPath);
					Aspose.Pdf.Document doc_out = new Aspose.Pdf.Document();
					// Insert index from 1 , not from 0
					int insertIndex = 1;
					// 循环拆分指定页码范围,生成Document
					for(int i = rangeOne; i <= rangeTwo;i++) {
						// insertIndex starts at 1 and grows with each copied page, which keeps the
						// source order in the new document.
						doc_out.Pages.Insert(insertIndex++, doc.Pages[i]);
					}
					doc_out.Save(real_outPath);
					// Progress is reported per output file: "1,3-5" gives 1 of 2, then 2 of 2.
					ProgressHandle(m_guid, current++, max);
					// Each output document is released before the next range is built, so only the
					// source and one output are held in memory at a time.
					doc_out.FreeMemory();
					doc_out.Dispose();
				}
				this.FreePdfMemory(ref doc);
				return 0;
			} catch(Exception e) {
				this.FreePdfMemory(ref doc);
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// PDF抽取图片,手动释放内存.
		/// 需要事先均按校验过了,避免脚本崩溃.
		/// </summary>
		/// <param name="outPath">输出目录.</param>
		/// <param name="pdfPath">pdf源文件目录.</param>
		/// <param name="password">文档打开密码（非权限密码）.</param>
		/// <param name="start">转换页码范围:起始页码.</param>
		/// <param name="end">转换页码范围:终止页码.</param>
		/// <param name="img_format">图片格式:0-png 1-jpg 2-bmp.</param>
		/// <returns>-1 操作异常 >=0 抽取的图片总数.</returns>
		public int Extract(string outPath, string pdfPath, string password, int start, int end, int img_format) {
			// 申明 Document类实例
			Aspose.Pdf.Document doc = null;
			try {
				doc = new Aspose.Pdf.Document(pdfPath, password);
				Tools.handleRanges(ref doc, start, end);
				
				// ImageFormat.Png 和ImageFormat.Gif太慢了,Jpeg相对来说最快且保留效果最佳
				// Instantiate ImageFormat instance.
				string suffix = ".png";  // .png
				// PNG is the default; code 1 selects JPEG and code 2 selects BMP, and the suffix
				// is set to match.
				System.Drawing.Imaging.ImageFormat format = System.Drawing.Imaging.ImageFormat.Png;
				// Check ImageFormat
				if (img_format == (int)image_format.fmt_jpg) {
					format = System.Drawing.Imaging.ImageFormat.Jpeg;  // .jpg
					suffix = ".jpg";  // .jpg
				} else if (img_format == (int)image_format.fmt_bmp) {
					format = System.Drawing.Imaging.ImageFormat.Bmp;  // .bmp
					suffix = ".bmp";  // .bmp
				}

				//将指定的PDF图片提取并命名为"PDF名称+序号"
				// 设置图片起始图片序号
				int nSerialNumber = 1;
				// The return value counts every image resource on each visited page, independent
				// of any gaps in the serial numbers.
				int nTotalImages = 0;
				//Locate the page that is being based upon
				for(int nLocator = 1; nLocator <= doc.Pages.Count; nLocator++) {
					nTotalImages += doc.Pages[nLocator].Resources.Images.Count;
					for (int nIdx = 1; nIdx <= doc.Pages[nLocator].Resources.Images.Count; nIdx++) {
						//保存 PDF 图片到指定目录
						//保存格式为 PDF名称+序号, E.g. home_1.Jpg
						string originalFileName = Tools.GetPathFileName(pdfPath) + "_提取";
						// Images go into a subfolder named after the source plus "_提取". Each file
						// is named with that same base, then a running serial number, then the
						// suffix.
						string real_outPath = outPath + originalFileName + "\\" + originalFileName + nSerialNumber.ToString() + suffix;
						// Serial numbers already taken on disk are skipped: if files 1 and 2
						// exist, the first new image is saved as 3 instead of overwriting one.
						while(File.Exists(real_outPath)) {
							nSerialNumber++;
							real_outPath = outPath + originalFileName + "\\" + originalFileName + nSerialNumber.ToString() + suffix;
						}
						// Creates the subfolder before the stream is opened.
						Tools.CreateDirIfNotExist(real_outPath);
						// Indices into Resources.Images start at 1, which matches the loop bounds.
						Aspose.Pdf.XImage image = doc.Pages[nLocator].Resources.Images[nIdx];
						using (FileStream ss = new FileStream(real_outPath, System.IO.FileMode.Create)) {
							image.Save(ss, format);
							ss.Close();
						}
						// Moves past the number just used, so the next image does not test the
						// file that was just written.
						nSerialNumber++;
					}
					// Progress is reported per page, not per image.
					ProgressHandle(m_guid, nLocator, doc.Pages.Count);
				}
				this.FreePdfMemory(ref doc);
				return nTotalImages;
			} catch(Exception e) {
				this.FreePdfMemory(ref doc);
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// PDF压缩,手动释放内存
		/// 需要事先均按校验过了,避免脚本崩溃.
		/// </summary>
		/// <param name="pdfPath">PDF文件完整路径.</param>
		/// <param name="password">PDF文件访问密码.</param>
		/// <param name="outPath">转换后的PDF文件完整路径.</param>
		/// <param name="option">"应用-格式-模式"
		/// word（1-可编辑 2-易排版）excel（3-单个工作表 4-多工作表）
		/// 图片 （5-高品质 6-标准 7-低品质）
		/// pdf压缩(8-画质优先 9-平衡模式 10-体积优先).
		/// </param>
		/// <param name="range_start">转换起始页码.</param>
		/// <param name="range_end">转换终止页码.</param>
		/// <param name="deepClear">是否深度清理未使用的对象和流.</param>
		/// <returns>-1 操作异常 0 压缩成功.</returns>
		public int Compress(string pdfPath, string password, string outPath, int option, int range_start, int range_end, bool deepClear)  {
			// 申明 Document类实例
			Aspose.Pdf.Document doc = null;
			try {
				int needResize = 1;
				// Open document
				doc = new Aspose.Pdf.Document(pdfPath, password);
				Tools.handleRanges(ref doc, range_start, range_end);
				Aspose.Pdf.Optimization.OptimizationOptions optimizationOptions = new Aspose.Pdf.Optimization.OptimizationOptions();
				// Identical streams are always linked, whatever the other options are.
				optimizationOptions.LinkDuplcateStreams = true;
				// deepClear turns on removal of unused objects and streams.
				if (deepClear) {
					// 深度清理，会严重影响速度
					optimizationOptions.RemoveUnusedObjects = true;
					optimizationOptions.RemoveUnusedStreams = true;
				} else {
					optimizationOptions.RemoveUnusedObjects = false;
					optimizationOptions.RemoveUnusedStreams = false;
				}

				if (needResize != 0 ) {
					// Images above 150 dpi are downsampled.
					optimizationOptions.ImageCompressionOptions.ResizeImages = true;
					optimizationOptions.ImageCompressionOptions.MaxResolution = 150;
				} else {
					optimizationOptions.ImageCompressionOptions.ResizeImages = false;
				}
				optimizationOptions.ImageCompressionOptions.CompressImages = true;
				// NOTE： Sometime lose of quality can not be avoided，不可避免地image quality 小于20会使内容丢失
				// ImageQuality 范围为[20～100]
				optimizationOptions.ImageCompressionOptions.ImageQuality = 60;
				// Final quality by option: 8 gives 85, 10 gives 50, and 9 or any other value gives
				// 75.
				if (option == (int)options.COMPRESS_QUALITY) {
					// 画质优先
					optimizationOptions.ImageCompressionOptions.ImageQuality = 85;
				} else if (option == (int)options.COMPRESS_SIZE) {
					optimizationOptions.ImageCompressionOptions.ImageQuality = 50;
				} else {
					optimizationOptions.ImageCompressionOptions.ImageQuality = 75;
				}

				// If optimization throws while resizing is on, it is retried once with resizing
				// off. A second failure propagates to the outer catch and returns -1.
				try {
					doc.OptimizeResources(optimizationOptions);
				} catch (Exception )
				{
					optimizationOptions.ImageCompressionOptions.ResizeImages = false;
					doc.OptimizeResources(optimizationOptions);
				}

				// The optimized document is saved even when resizing had to be dropped.
				doc.Save(outPath);
				this.FreePdfMemory(ref doc);
				return 0;
			} catch(Exception e) {
				Console.WriteLine(e.Message);
				this.FreePdfMemory(ref doc);
				return -1;
			}
		}

		/// <summary>
		/// Word转Pdf.
		/// </summary>
		/// <param name="srcPath">源文件路径.</param>
		/// <param name="outPath">输出文件路径.</param>
		/// <returns>返回 "0-操作成功 -1-操作异常".</returns>
		public int Word2Pdf(string srcPath, string outPath, string password) {
			try {
				// The password is passed through unchanged; any load or save exception returns -1.
				Aspose.Words.Loading.LoadOptions loadOption = new Aspose.Words.Loading.LoadOptions(password);
				Aspose.Words.Document doc = new Aspose.Words.Document(srcPath, loadOption);
				doc.Save(outPath, Aspose.Words.SaveFormat.Pdf);
				return 0;
			} catch(Exception e) {
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// 获取Word总页数，手动释放内存.
		/// </summary>
		/// <param name="srcPath">Word路径.</param>
		/// <returns>返回 "-1 操作异常 -2 获取Word页数失败 OR 页数".</returns>
		public int WordPageCount(string srcPath, string password) {
			// 申明 Document类实例
			Aspose.Words.Document doc = null;
			try {
				Aspose.Words.Loading.LoadOptions loadOption = new Aspose.Words.Loading.LoadOptions(password);
				doc = new Aspose.Words.Document(srcPath, loadOption);
				// PageCount is read before the document is released. Zero pages returns -2 and a
				// load failure returns -1.
				int nPage = doc.PageCount;
				this.FreeWordMemory(ref doc);
				if (nPage > 0) {
					return nPage;
				} else
				{
					// No page exists in Word
					return -2;
				}
			} catch(Exception e) {
				Console.WriteLine(e.Message);
				this.FreeWordMemory(ref doc);
				return -1;
			}
		}

		/// <summary>
		/// Excel转Pdf.
		/// </summary>
		/// <param name="srcPath">源文件路径.</param>
		/// <param name="sheetInOnePage">每个工作表输出为单页需要true,否则是false.</param>
		/// <param name="outPath">输出文件路径.</param>
		/// <returns>返回 "-1-操作异常 0-操作成功".</returns>
		public int Excel2Pdf(string srcPath, bool sheetInOnePage, string outPath, string password) {
			try {
				// 将原始Excel电子表格载入到Workbook对象
				// Load source Excel file
				Aspose.Cells.LoadOptions loadOption = new Aspose.Cells.LoadOptions();
				if (!String.IsNullOrEmpty(password)) {
					// 对有密码的文档进行处理
					loadOption.Password = password;
				}
				Aspose.Cells.Workbook excel = new Aspose.Cells.Workbook(srcPath, loadOption);

				// All columns of each sheet are always fitted to one page width. When
				// sheetInOnePage is true, each whole sheet is also put on a single page.
				Aspose.Cells.PdfSaveOptions pdfOption = new Aspose.Cells.PdfSaveOptions {
					AllColumnsInOnePagePerSheet = true,
					OnePagePerSheet = sheetInOnePage
				};

				excel.Save(outPath, pdfOption);
				return 0;
			} catch(Exception e) {
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// Ppt转Pdf.
		/// </summary>
		/// <param name="srcPath">源文件路径.</param>
		/// <param name="outPath">输出文件路径.</param>
		/// <returns>返回 "-1-操作异常 0-操作成功".</returns>
		public int Ppt2Pdf(string srcPath, string outPath, string password) {
			try {
				Aspose.Slides.LoadOptions loadOption = new Aspose.Slides.LoadOptions();
				if (!String.IsNullOrEmpty(password)) {
					// 对有密码的文档进行处理
					loadOption.Password = password;
				}
				// Loads with the password only when it is non-empty, then writes PDF directly.
				Aspose.Slides.Presentation pps = new Aspose.Slides.Presentation(srcPath, loadOption);
				pps.Save(outPath, Aspose.Slides.Export.SaveFormat.Pdf);
				return 0;
			} catch(Exception e) {
				Console.WriteLine(e.Message);
				return -1;
			}
		}
		
		/// <summary>
		/// 获取Ppt总页数.
		/// </summary>
		/// <param name="srcPath">源文件路径.</param>
		/// <returns>返回 "-1-操作异常 -2-读取页数失败 OR 页数".</returns>
		public int PptPageCount(string srcPath, string password) {
			// 申明 Document类实例
			Aspose.Slides.Presentation ppt = null;
			try {
				Aspose.Slides.LoadOptions loadOption = new Aspose.Slides.LoadOptions();
				if (!String.IsNullOrEmpty(password)) {
					// 对有密码的文档进行处理
					loadOption.Password = password;
				}
				ppt = new Aspose.Slides.Presentation(srcPath, loadOption);
				// The slide count serves as the page count; zero returns -2.
				int nPage = ppt.Slides.Count;
				this.FreePptMemory(ref ppt);
				if (nPage > 0) {
					return nPage;
				} else
				{
					// No slide exists in Ppt
					return -2;
				}
			} catch(Exception e) {
				this.FreePptMemory(ref ppt);
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// 获取Excel总Sheet数.
		/// </summary>
		/// <param name="srcPath">源文件路径.</param>
		/// <returns>返回 "-1-操作异常 -2-读取Sheet数失败 OR Sheet数".</returns>
		public int ExcelSheetCount(string srcPath, string password) {
			// 申明 Document类实例
			Aspose.Cells.Workbook excel = null;
			try {
				Aspose.Cells.LoadOptions loadOption = new Aspose.Cells.LoadOptions();
				if (!String.IsNullOrEmpty(password)) {
					// 对有密码的文档进行处理
					loadOption.Password = password;
				}
				excel = new Aspose.Cells.Workbook(srcPath, loadOption);
				// Get instance of the Worksheet collection
				int nPage = excel.Worksheets.Count;
				this.FreeExcelMemory(ref excel);
				// Zero worksheets returns -2, and a load failure returns -1.
				if (nPage > 0) {
					return nPage;
				} else
				{
					// No sheet exists in Excel
					return -2;
				}
			} catch(Exception e) {
				this.FreeExcelMemory(ref excel);
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// doc转Docx.
		/// </summary>
		/// <param name="srcPath">源文件路径.</param>
		/// <param name="outPath">输出文件路径.</param>
		/// <returns>返回 "-1-操作异常 0-操作成功".</returns>
		public int Doc2Docx(string srcPath, string outPath, string password) {
			try
			{
				Aspose.Words.Loading.LoadOptions loadOption = new Aspose.Words.Loading.LoadOptions(password);
				// Whatever Aspose.Words can load is re-saved as DOCX; the source extension is
				// never checked.
				Aspose.Words.Document doc = new Aspose.Words.Document(srcPath, loadOption);
				// 执行转换并另存为Docx.
				doc.Save(outPath, Aspose.Words.SaveFormat.Docx);
				return 0;
			} catch(Exception e) {
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// ppt转Pptx.
		/// </summary>
		/// <param name="srcPath">源文件路径.</param>
		/// <param name="outPath">输出文件路径.</param>
		/// <returns>返回 "-1-操作异常 0-操作成功".</returns>
		public int Ppt2Pptx(string srcPath, string outPath, string password) {
			try {
				Aspose.Slides.LoadOptions loadOption = new Aspose.Slides.LoadOptions();
				if (!String.IsNullOrEmpty(password)) {
					// 对有密码的文档进行处理
					loadOption.Password = password;
				}
				Aspose.Slides.Presentation pps = new Aspose.Slides.Presentation(srcPath, loadOption);
				// Whatever Aspose.Slides can load is re-saved as PPTX, with the password applied
				// only when it is non-empty.
				pps.Save(outPath, Aspose.Slides.Export.SaveFormat.Pptx);
				return 0;
			} catch(Exception e) {
				Console.WriteLine(e.Message);
				return -1;
			}
		}
		
		/// <summary>
		/// Add Image file Paramater.
		/// </summary>
		/// <param name="filePath">Image相对路径.</param>
		public void AddImages(string filePath) {
			// The order of calls sets the page order in Image2Pdf, one page per image.
			if (m_lsImages == null) {
				m_lsImages = new List<string>();
			}
			m_lsImages.Add(filePath);
		}

		/// <summary>
		/// 多张Image文件转Pdf.
		/// </summary>
		/// <param name="outPath">输出文件路径.</param>
		/// <returns>返回 "-1-操作异常 0-操作成功".</returns>
		public int Image2Pdf(string outPath, bool fixSize) {
			// fs is declared outside the try so the catch can close it.
			System.IO.FileStream fs = null;
			try {
				//创建一个FileStream文件流
				fs = new System.IO.FileStream(outPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
				//实例化PDF文档
				Aspose.Pdf.Document doc = new Aspose.Pdf.Document();
				// A null m_lsImages throws here, after outPath has already been created, and the
				// method returns -1.
				foreach(string key in m_lsImages) {
					ImageProgressHandle(key, true);
					Console.WriteLine("Image2Pdf subfile:" + key);
					//在PDF文档中添加页
					Aspose.Pdf.Page page = doc.Pages.Add();

					//创建文件流
					System.IO.FileStream fsImg = new System.IO.FileStream(key, System.IO.FileMode.Open, System.IO.FileAccess.Read);
					//将图片加载到一个Byte类型数组中
					byte[] bImg = new byte[fsImg.Length];
					// The whole image file is read into memory and closed before decoding, so the
					// Bitmap depends only on the MemoryStream.
					fsImg.Read(bImg, 0, bImg.Length);
					fsImg.Close();
					//创建并初始化MemoryStream
					System.IO.MemoryStream ms = new System.IO.MemoryStream(bImg);

					// The decoded bitmap supplies the pixel size used for the page. The same
					// MemoryStream later feeds the PDF image unless fixSize replaces it.
					System.Drawing.Bitmap image = new System.Drawing.Bitmap(ms);

					// 页面内容图片周围距离，设置为0
					page.PageInfo.Margin.Bottom = 0;
					// With all margins at zero, the image can fill the page box exactly.
					page.PageInfo.Margin.Top = 0;
					page.PageInfo.Margin.Left = 0;
					page.PageInfo.Margin.Right = 0;

					int imgWidth = image.Width;
					int imgHeight = image.Height;

					// 判断是否旋转90度导致宽度正好互相调换
					try {
						// An item of type 3 holding 5, 6, 7 or 8 swaps the two dimensions. Any
						// other value leaves them as they are, and so does a missing item, because
						// the empty catch swallows the lookup error.
						System.Drawing.Imaging.PropertyItem prop = image.GetPropertyItem(274);
						if (prop != null && prop.Type == 3) {
							// BitConverter reads the first two bytes of the value in the machine's
							// byte order.
							short val = BitConverter.ToInt16(prop.Value, 0);
							if (val == 5 || val == 6 || val == 7 || val == 8) {
								// 需要旋转90度的图像，宽高互换
								imgWidth = image.Height;
								imgHeight = image.Width;
							}
						}
					} catch { }

					// 转为像素的原图片宽度和长度
					int pixWidth = imgWidth;
					int pixHeight = imgHeight;

					// PDF Dimensions: Default = 595 x 842

					// A4 = 595 x 842
					// 图像宽度<=595
					// 图像高度<=842

					if (pixWidth > 595 || pixHeight > 842) {
						// Fits whichever side overflows more. For 1190×842 the ratios are 2.0 and
						// 1.0, so width becomes 595 and height 842×595/1190 = 421; the math uses
						// imgWidth and imgHeight, which may be swapped.
						if (pixWidth / 595.0f > pixHeight / 842.0) {
							pixWidth = 595;
							pixHeight = (int)(pixHeight * 595.0 / imgWidth);
						} else {
							// Height-bound case: for 600×1684 the ratios are about 1.008 and 2.0,
							// so height becomes 842 and width 600×842/1684 = 300.
							pixHeight = 842;
							pixWidth = (int)(pixWidth * 842.0 / imgHeight);
						}
					}

					// With fixSize, every page is 595×842 and the bitmap is rescaled to fit it;
					// otherwise the page takes the computed pixel size.
					if (fixSize) {
						// 1、设置页面
						page.CropBox = new Aspose.Pdf.Rectangle(0, 0, 595, 842);
						page.MediaBox = new Aspose.Pdf.Rectangle(0, 0, 595, 842);

						// 缩放图片
						System.Drawing.Bitmap resizedImage = ResizeImageKeepAspect(image, 595, 842);

						// 2、创建段落，添加图片
						// 手动关闭该流
						ms.Close();
						// The original stream is closed and replaced by a PNG of the resized
						// bitmap, so the page embeds this re-encoded copy.
						ms = BitmapToMemoryStream(resizedImage);
						resizedImage.Dispose();

					} else {
						// 1、设置页面
						// CropBox和MediaBox是一样的，只不过CropBox是可视范围，MediaBox是页面范围
						page.CropBox = new Aspose.Pdf.Rectangle(0, 0, pixWidth, pixHeight);
						page.MediaBox = new Aspose.Pdf.Rectangle(0, 0, pixWidth, pixHeight);
					}
					// The source Bitmap is disposed only after both branches have finished with
					// it.
					image.Dispose();

					// 创建Image并添加到Pargraphs段落集合中
					Aspose.Pdf.Image jpg = new Aspose.Pdf.Image();
					// Both modes draw the image at pixWidth×pixHeight. With fixSize this can be
					// smaller than the page: a 100×100 image is drawn at 100×100 on a 595×842
					// page.
					page.Paragraphs.Add(jpg);
					//设置Ximage的大小----必须安装这个宽高来缩放，
					//若原图的宽高比例不对是这里和page.CropBox、page.MediaBox的宽高比不一致，导致图片放大缩小了
					jpg.ImageStream = ms;
					jpg.FixWidth = pixWidth;
					jpg.FixHeight = pixHeight;

					// Saving reads the image from ms, which is why ms is closed only afterwards.
					// The document is then reloaded from fs, so the next pass appends to what was
					// saved.
					doc.Save(fs);
					//从fs中读取PDF内容
					ms.Close();
					doc = new Aspose.Pdf.Document(fs, false);
					ImageProgressHandle(key, false);
				}
				// fs is closed first, and the document released afterwards is the one last
				// reloaded.
				fs.Close();
				this.FreePdfMemory(ref doc);
				return 0;
			} catch(Exception e) {
				fs?.Close();
				Console.WriteLine(e.Message);
				return -1;
			}
		}

		/// <summary>
		/// 等比缩放Image.
		/// </summary>
		/// <param name="source">图片文件.</param>
		/// <param name="maxWidth">目标最大宽.</param>
		/// <param name="maxHeight">目标最大高.</param>
		/// <returns>返回 新的图片文件.</returns>
		public System.Drawing.Bitmap ResizeImageKeepAspect(System.Drawing.Bitmap source, int maxWidth, int maxHeight) {
			// Takes the smaller ratio so both sides fit, and it enlarges as well as shrinks. A
			// 100×100 image into 595×842 gives ratios 5.95 and 8.42, so 595×595; a 1000×2000 image
			// gives 0.595 and 0.421, so 421×842.
			double ratioX = (double)maxWidth / source.Width;
			double ratioY = (double)maxHeight / source.Height;
			double ratio = Math.Min(ratioX, ratioY);

			// Casting to int truncates, so a side can come out one pixel below the exact scaled
			// size.
			int newWidth = (int)(source.Width * ratio);
			int newHeight = (int)(source.Height * ratio);

			// The caller owns the returned Bitmap; Image2Pdf disposes it once it has been copied
			// into a stream.
			System.Drawing.Bitmap newImage = new System.Drawing.Bitmap(newWidth, newHeight);
			using (var graphics = System.Drawing.Graphics.FromImage(newImage))
			{
				// Draws with the default Graphics settings, stretching the source to the new size.
				graphics.DrawImage(source, 0, 0, newWidth, newHeight);
			}

			return newImage;
		}

		/// <summary>
		/// 将 Bitmap 图片转换为图片流.
		/// </summary>
		/// <param name="bitmap">新的图片文件.</param>
		/// <returns>返回 "Image 文件流".</returns>
		public MemoryStream BitmapToMemoryStream(System.Drawing.Bitmap bitmap) {
			MemoryStream ms = new MemoryStream();
			// Always encodes as PNG, whatever format the bitmap came from.
			bitmap.Save(ms, ImageFormat.Png);
			// Rewinds so the consumer reads from the start; the caller owns the stream and closes
			// it.
			ms.Position = 0;
			return ms;
		}
	}
}
