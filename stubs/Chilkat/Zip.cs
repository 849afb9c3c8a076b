// Stand-in for the Chilkat Zip component (Chilkat.Zip), which can't be had here: an in-memory archive whose
// entries hold raw deflate data, over System.IO.Compression. Only the members the back end calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Chilkat
{
	public class Zip : IDisposable
	{
		private List<ZipEntry> entries = new List<ZipEntry>();
		private bool enableEvents = true;

		// Accepts any code: the component guards nothing of the product.
		public bool UnlockComponent(string code)
		{
			return true;
		}

		// The stand-in raises no events; the setting is kept.
		public bool EnableEvents
		{
			get { return enableEvents; }
			set { enableEvents = value; }
		}

		// Starts a new, empty archive (kept in memory, never written under its name).
		public bool NewZip(string name)
		{
			entries.Clear();
			return true;
		}

		// Adds an entry from data that is already deflate-compressed.
		public ZipEntry AppendCompressed(string name, byte[] compressed)
		{
			ZipEntry e = new ZipEntry((byte[])compressed.Clone());
			entries.Add(e);
			return e;
		}

		// Adds an entry from raw data, compressing it.
		public ZipEntry AppendData(string name, byte[] data)
		{
			MemoryStream ms = new MemoryStream();
			using (DeflateStream ds = new DeflateStream(ms, CompressionMode.Compress))
			{
				ds.Write(data, 0, data.Length);
			}
			ZipEntry e = new ZipEntry(ms.ToArray());
			entries.Add(e);
			return e;
		}

		public ZipEntry FirstEntry()
		{
			return entries.Count > 0 ? entries[0] : null;
		}

		public void Dispose()
		{
			entries.Clear();
		}
	}
}
