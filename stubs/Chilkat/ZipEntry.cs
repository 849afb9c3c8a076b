// Stand-in for the entry of the Chilkat Zip component (what Zip.FirstEntry() returns): holds the entry's
// deflate-compressed bytes and expands them over System.IO.Compression.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Chilkat
{
	public class ZipEntry
	{
		private byte[] compressed;

		internal ZipEntry(byte[] compressed)
		{
			this.compressed = compressed;
		}

		// The entry's compressed bytes.
		public byte[] Copy()
		{
			return (byte[])compressed.Clone();
		}

		// The entry's data, decompressed.
		public byte[] Inflate()
		{
			using (DeflateStream ds = new DeflateStream(new MemoryStream(compressed), CompressionMode.Decompress))
			using (MemoryStream ms = new MemoryStream())
			{
				ds.CopyTo(ms);
				return ms.ToArray();
			}
		}

		// The entry's data, decompressed, as text (UTF-8 unless a byte order mark says otherwise).
		public string InflateToString2()
		{
			using (StreamReader r = new StreamReader(new MemoryStream(Inflate()), Encoding.UTF8, true))
			{
				return r.ReadToEnd();
			}
		}
	}
}
