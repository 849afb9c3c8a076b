using System;
using System.IO;
using HtmlSnap2;

namespace Example
{
	// Snaps a page with the snapshot component's stand-in; its events come through the library's provider.
	static class HtmlSnapExample
	{
		public static int Run(string[] args)
		{
			string url = args.Length > 1 ? args[1] : "https://example.org/";
			string file = Path.Combine(Path.GetTempPath(), "htmlsnap-example.png");
			HtmlSnapStub.HtmlSnap snap = new HtmlSnapStub.HtmlSnap();
			_IHtmlSnapEvents_EventProvider events = new _IHtmlSnapEvents_EventProvider(snap);
			_IHtmlSnapEvents_OnStatusEventHandler status = (text, code) => Console.WriteLine("status: " + code + " " + text);
			_IHtmlSnapEvents_OnProgressEventHandler progress = pos => Console.WriteLine("progress: " + pos);
			events.OnStatus += status;
			events.OnProgress += progress;
			snap.SetSnapDimension(800, 600);
			snap.SnapUrl(url, file);
			Console.WriteLine("{0}: {1} bytes, {2} x {3}", file, new FileInfo(file).Length, snap.GetImageWidth(), snap.GetImageHeight());
			events.OnStatus -= status;
			try
			{
				events.OnProgress -= progress;
			}
			catch (ArgumentException e)
			{
				// The last removal unadvises its sink, then frees the connection point with
				// Marshal.ReleaseComObject, which takes only a COM object; the stand-in's is managed.
				Console.WriteLine("last sink unadvised; " + e.Message.Split('\n')[0]);
			}
			snap.SnapUrl(url, file);
			Console.WriteLine("handlers removed: a second snapshot reports nothing");
			return 0;
		}
	}
}
