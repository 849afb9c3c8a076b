/*
 * Drives the HtmlSnap object's events through the event provider and the sink helper. A snap must
 * reach the added handlers and stop reaching them once they are removed. Each sink helper must
 * call only the delegate it was given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using HtmlSnap2;
using Xunit;

namespace BackEnd.Tests
{
	public class HtmlSnapTests
	{
		[Fact]
		public void SnapReachesTheHandlersUntilTheyAreRemoved()
		{
			// A fresh name on each run keeps the image written by SnapUrl apart from other runs;
			// the file is deleted at the end.
			string file = Path.Combine(Path.GetTempPath(), "htmlsnap-" + Guid.NewGuid().ToString("N") + ".png");
			HtmlSnapStub.HtmlSnap snap = new HtmlSnapStub.HtmlSnap();
			_IHtmlSnapEvents_EventProvider events = new _IHtmlSnapEvents_EventProvider(snap);
			List<HTMLSNAPSTATUS> statuses = new List<HTMLSNAPSTATUS>();
			List<int> progress = new List<int>();
			_IHtmlSnapEvents_OnStatusEventHandler onStatus = (text, code) => statuses.Add(code);
			_IHtmlSnapEvents_OnProgressEventHandler onProgress = pos => progress.Add(pos);
			events.OnStatus += onStatus;
			events.OnProgress += onProgress;

			snap.SetSnapDimension(320, 200);
			snap.SnapUrl("https://example.org/", file);
			using (Image picture = Image.FromFile(file))
				Assert.Equal(new Size(320, 200), picture.Size);
			// One snap raises exactly one status, the finish code, and its progress reports
			// include 100.
			Assert.Equal(HTMLSNAPSTATUS.ERR_FINISH, Assert.Single(statuses));
			Assert.Contains(100, progress);

			events.OnStatus -= onStatus;
			// The last removal unadvises its sink, then frees the connection point with
			// Marshal.ReleaseComObject, which takes only a COM object; the stand-in's is managed.
			Assert.Throws<ArgumentException>(() => events.OnProgress -= onProgress);
			// The count is taken before the second snap, so any call that still reached a removed
			// handler would show up as growth.
			int progressCalls = progress.Count;
			snap.SnapUrl("https://example.org/", file);
			Assert.Single(statuses);
			Assert.Equal(progressCalls, progress.Count);
			File.Delete(file);
		}

		[Fact]
		public void SinkDropsTheEventItWasNotMadeFor()
		{
			int statusCalls = 0, progressCalls = 0;
			_IHtmlSnapEvents_SinkHelper statusSink = new _IHtmlSnapEvents_SinkHelper();
			statusSink.m_OnStatusDelegate = (text, code) => statusCalls++;
			_IHtmlSnapEvents_SinkHelper progressSink = new _IHtmlSnapEvents_SinkHelper();
			progressSink.m_OnProgressDelegate = pos => progressCalls++;

			// Each sink gets both events; a sink whose other delegate is unset has to drop that
			// event rather than fail on it.
			foreach (_IHtmlSnapEvents_SinkHelper sink in new[] { statusSink, progressSink })
			{
				sink.OnStatus("done", HTMLSNAPSTATUS.ERR_FINISH);
				sink.OnProgress(100);
			}
			Assert.Equal(1, statusCalls);
			Assert.Equal(1, progressCalls);
		}
	}
}
