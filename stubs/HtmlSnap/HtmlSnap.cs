/*
 * Stand-in for the native page-snapshot component (the renderer behind HtmlSnap2.CHtmlSnapClass),
 * which can't be had here. It loads and renders no page: a snapshot is a blank white picture of
 * the set snapshot size, written in the format the file's extension names, and kept for the
 * readers (size, bytes, handle, SaveImage). Each snapshot reports OnProgress 0 and 100 and then
 * OnStatus ERR_FINISH to every sink advised on its connection point. The page readers work on the
 * HTML handed to SnapHtmlString (nothing is fetched for a URL). Settings it has no use for are
 * kept in Settings under the setter's name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text.RegularExpressions;
using HtmlSnap2;

namespace HtmlSnapStub
{
	public class HtmlSnap : IHtmlSnap, IConnectionPointContainer
	{
		private HtmlSnapConnectionPoint events;
		private Hashtable settings = new Hashtable();
		private CookieContainer cookies = new CookieContainer();
		private int snapWidth = 1024, snapHeight = 768;
		private int jpegQuality = 75, threshold = 128, dpiX = 96, dpiY = 96;
		private string url, picFile, source = "";
		private Bitmap picture;
		private HTMLSNAPSTATUS errorCode = HTMLSNAPSTATUS.ERR_NONE;

		public HtmlSnap()
		{
			events = new HtmlSnapConnectionPoint(this);
		}

		public Hashtable Settings
		{
			get { return settings; }
		}

		#region Connection point container

		public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
		{
			ppEnum = new ConnectionPointEnumerator(new IConnectionPoint[] { events });
		}

		public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
		{
			ppCP = riid == typeof(_IHtmlSnapEvents).GUID ? events : null;
			if (ppCP == null)
				throw new COMException("The component has no connection point for " + riid + ".", HtmlSnapConnectionPoint.NoConnection);
		}

		#endregion

		#region Snapshots

		// Draws the blank page, keeps it, writes it to picFile unless that is null, and reports.
		private void Snap(string file)
		{
			foreach (_IHtmlSnapEvents sink in events.Sinks)
				sink.OnProgress(0);
			Bitmap page = new Bitmap(snapWidth, snapHeight);
			using (Graphics g = Graphics.FromImage(page))
				g.Clear(Color.White);
			page.SetResolution(dpiX, dpiY);
			Keep(page);
			foreach (_IHtmlSnapEvents sink in events.Sinks)
				sink.OnProgress(100);
			if (file != null)
				SaveImage(file);
			errorCode = HTMLSNAPSTATUS.ERR_FINISH;
			foreach (_IHtmlSnapEvents sink in events.Sinks)
				sink.OnStatus(file ?? "", HTMLSNAPSTATUS.ERR_FINISH);
		}

		private void Keep(Bitmap page)
		{
			if (picture != null)
				picture.Dispose();
			picture = page;
		}

		public void SnapUrl(string strUrl, string strPicFile)
		{
			url = strUrl;
			source = "";
			picFile = strPicFile;
			Snap(strPicFile);
		}

		public void SnapHtmlString(string strHtml, string strPicFile)
		{
			url = null;
			source = strHtml;
			picFile = strPicFile;
			Snap(strPicFile);
		}

		public void ReSnap()
		{
			Snap(picFile);
		}

		public void SnapWebBrowser(object pBrowser, string strFile)
		{
			Snap(strFile);
		}

		public int SnapWebBrowserAsBitmap(object pBrowser)
		{
			Snap(null);
			return GetBitmapHandle();
		}

		// Snapshots are done when the call returns, so there is nothing to wait for.
		public void WaitUntilDone(int nTimeOut)
		{
		}

		public void Clear()
		{
			Keep(null);
			url = picFile = null;
			source = "";
			errorCode = HTMLSNAPSTATUS.ERR_NONE;
		}

		public int GetErrorCode()
		{
			return (int)errorCode;
		}

		public void SetSnapDimension(int cx, int cy)
		{
			snapWidth = cx;
			snapHeight = cy;
		}

		public int GetImageWidth()
		{
			return picture == null ? 0 : picture.Width;
		}

		public int GetImageHeight()
		{
			return picture == null ? 0 : picture.Height;
		}

		// The handle is cut to 32 bits, as the interface returns it.
		public int GetBitmapHandle()
		{
			return picture == null ? 0 : unchecked((int)picture.GetHbitmap().ToInt64());
		}

		#endregion

		#region Pictures

		public void SaveImage(string strPicFile)
		{
			using (FileStream output = File.Create(strPicFile))
				Encode(picture, Path.GetExtension(strPicFile), output);
		}

		public object GetImageBytes(string strFormat)
		{
			using (MemoryStream output = new MemoryStream())
			{
				Encode(picture, strFormat, output);
				return output.ToArray();
			}
		}

		public object GetThumbImageBytes(string strFormat, int cx, int cy, int bRemainRatio)
		{
			using (Bitmap thumb = Resize(picture, cx, cy, bRemainRatio))
			using (MemoryStream output = new MemoryStream())
			{
				Encode(thumb, strFormat, output);
				return output.ToArray();
			}
		}

		public void GetThumbnailImage(string strInputFile, string strOutputFile, int cx, int cy, int bRemainRatio)
		{
			using (Image input = Image.FromFile(strInputFile))
			using (Bitmap thumb = Resize(input, cx, cy, bRemainRatio))
			using (FileStream output = File.Create(strOutputFile))
				Encode(thumb, Path.GetExtension(strOutputFile), output);
		}

		public void ConvertEMFToImage(string strMetaFile, string strImageFile, int nWidth, int nHeight, int nKeepRatio)
		{
			GetThumbnailImage(strMetaFile, strImageFile, nWidth, nHeight, nKeepRatio);
		}

		// bGrayOrBW nonzero gives gray, zero black and white split at the SetThreshold value.
		public void MakeGrayImage(string strInputFile, string strOutputFile, int bGrayOrBW)
		{
			MapPixels(strInputFile, strOutputFile, delegate(Color c)
			{
				int gray = (c.R * 299 + c.G * 587 + c.B * 114) / 1000;
				if (bGrayOrBW == 0)
					gray = gray >= threshold ? 255 : 0;
				return Color.FromArgb(c.A, gray, gray, gray);
			});
		}

		// Rounds each channel to as many levels as keep the colours within nMaxColor.
		public void ReduceColor(string strInputFile, string strOutputFile, int nMaxColor)
		{
			int levels = Math.Max(2, (int)Math.Floor(Math.Pow(nMaxColor, 1.0 / 3) + 1e-9));
			Func<int, int> level = v => (int)Math.Round(Math.Round(v * (levels - 1) / 255.0) * 255.0 / (levels - 1));
			MapPixels(strInputFile, strOutputFile, c => Color.FromArgb(c.A, level(c.R), level(c.G), level(c.B)));
		}

		private void MapPixels(string inputFile, string outputFile, Func<Color, Color> map)
		{
			using (Image input = Image.FromFile(inputFile))
			using (Bitmap output = new Bitmap(input))
			{
				for (int y = 0; y < output.Height; y++)
					for (int x = 0; x < output.Width; x++)
						output.SetPixel(x, y, map(output.GetPixel(x, y)));
				using (FileStream file = File.Create(outputFile))
					Encode(output, Path.GetExtension(outputFile), file);
			}
		}

		// With bRemainRatio set the picture fits into cx by cy and keeps its proportions.
		private static Bitmap Resize(Image input, int cx, int cy, int bRemainRatio)
		{
			if (bRemainRatio != 0)
			{
				double scale = Math.Min((double)cx / input.Width, (double)cy / input.Height);
				cx = Math.Max(1, (int)Math.Round(input.Width * scale));
				cy = Math.Max(1, (int)Math.Round(input.Height * scale));
			}
			Bitmap output = new Bitmap(cx, cy);
			using (Graphics g = Graphics.FromImage(output))
				g.DrawImage(input, 0, 0, cx, cy);
			return output;
		}

		// The format is a file extension or a format name: jpg, gif, bmp, tif; anything else is png.
		private void Encode(Image image, string format, Stream output)
		{
			switch (format.TrimStart('.').ToLowerInvariant())
			{
				case "jpg":
				case "jpeg":
					ImageCodecInfo jpeg = Array.Find(ImageCodecInfo.GetImageEncoders(), e => e.FormatID == ImageFormat.Jpeg.Guid);
					EncoderParameters quality = new EncoderParameters(1);
					quality.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)jpegQuality);
					image.Save(output, jpeg, quality);
					break;
				case "gif":
					image.Save(output, ImageFormat.Gif);
					break;
				case "bmp":
					image.Save(output, ImageFormat.Bmp);
					break;
				case "tif":
				case "tiff":
					image.Save(output, ImageFormat.Tiff);
					break;
				default:
					image.Save(output, ImageFormat.Png);
					break;
			}
		}

		public void SetJPEGQuality(int nQuality)
		{
			jpegQuality = nQuality;
		}

		public void SetThreshold(int nThreshold)
		{
			threshold = nThreshold;
		}

		public void SetDPI(int x, int y)
		{
			dpiX = x;
			dpiY = y;
		}

		#endregion

		#region Page readers

		public string GetSource()
		{
			return source;
		}

		public string GetTitle()
		{
			return Regex.Match(source, @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
		}

		public string GetText()
		{
			return Regex.Replace(source, @"<[^>]*>", "");
		}

		public object GetLinks()
		{
			return Attributes(@"<a\s[^>]*href\s*=\s*[""']([^""']*)");
		}

		public object GetFrames()
		{
			return Attributes(@"<i?frame\s[^>]*src\s*=\s*[""']([^""']*)");
		}

		public object GetFramesEx()
		{
			return GetFrames();
		}

		private string[] Attributes(string pattern)
		{
			List<string> values = new List<string>();
			foreach (Match m in Regex.Matches(source, pattern, RegexOptions.IgnoreCase))
				values.Add(m.Groups[1].Value);
			return values.ToArray();
		}

		// No document object model is built for the page.
		public object GetHtmlDocument()
		{
			return null;
		}

		public object GetFrameHtmlDocument(int iFrame)
		{
			return null;
		}

		// No ranking service can be reached from here: every page is unranked.
		public int GetPageRank(string strUrl)
		{
			return 0;
		}

		public void SaveWebPageToMHT(string strUrl, string strMHT)
		{
			File.WriteAllText(strMHT, "MIME-Version: 1.0\r\nContent-Type: text/html; charset=utf-8\r\nContent-Location: " + strUrl + "\r\n\r\n" + source);
		}

		#endregion

		#region Cookies

		public void SetCookie(string strUrl, string strCookieName, string strCookieValue)
		{
			cookies.Add(new Uri(strUrl), new Cookie(strCookieName, strCookieValue));
		}

		public string GetCookie2(string strUrl)
		{
			return cookies.GetCookieHeader(new Uri(strUrl));
		}

		public string GetCookie()
		{
			return url == null ? "" : GetCookie2(url);
		}

		#endregion

		#region Settings kept as set

		public void SetCode(string strCode) { settings["Code"] = strCode; }
		public void SetAsync(int bAsync) { settings["Async"] = bAsync; }
		public void SetTimeOut(int nTimeOut) { settings["TimeOut"] = nTimeOut; }
		public void SetDelayTime(int nDelayTime) { settings["DelayTime"] = nDelayTime; }
		public void EnableActiveX(int bVal) { settings["ActiveX"] = bVal; }
		public void EnableJava(int bVal) { settings["Java"] = bVal; }
		public void EnableScript(int bVal) { settings["Script"] = bVal; }
		public void SetClipRect(int x, int y, int w, int h) { settings["ClipRect"] = new Rectangle(x, y, w, h); }
		public void SetPostData(string strData) { settings["PostData"] = strData; }
		public void EnableSnapDimensionAsImageSize(int bVal) { settings["SnapDimensionAsImageSize"] = bVal; }
		public void SetTIFFEncoder(HTMLSNAPTIFFCOMPRESSION nCompression) { settings["TIFFEncoder"] = nCompression; }
		public void SetForceSnap(int bForceSnap) { settings["ForceSnap"] = bForceSnap; }
		public void SetDither(HTMLSNAPDITHER nDither) { settings["Dither"] = nDither; }
		public void SetZoom(double fZoomRatio) { settings["Zoom"] = fZoomRatio; }
		public void SetLogonUser(string strUser, string strDomain, string strPasswd) { settings["LogonUser"] = new NetworkCredential(strUser, strPasswd, strDomain); }
		public void SetGIFOption(int bTrans, int nColor) { settings["GIFOption"] = new int[] { bTrans, nColor }; }
		public void SetGIFOption2(int nColor) { settings["GIFOption2"] = nColor; }
		public void SetSnapUrlWorkingMode(int nMode) { settings["SnapUrlWorkingMode"] = nMode; }

		#endregion
	}
}
