/*
 * Stand-in for the connection point of the native page-snapshot component (see HtmlSnap.cs): the
 * one point of its container, for the outgoing interface _IHtmlSnapEvents. It keeps the advised
 * sinks by cookie; the component calls every one of them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using HtmlSnap2;
using CONNECTDATA = System.Runtime.InteropServices.ComTypes.CONNECTDATA;

namespace HtmlSnapStub
{
	public class HtmlSnapConnectionPoint : IConnectionPoint
	{
		// COM's CONNECT_E_NOCONNECTION and CONNECT_E_CANNOTCONNECT
		internal const int NoConnection = unchecked((int)0x80040200);
		const int CannotConnect = unchecked((int)0x80040202);

		private IConnectionPointContainer container;
		private SortedDictionary<int, _IHtmlSnapEvents> sinks = new SortedDictionary<int, _IHtmlSnapEvents>();
		private int lastCookie;

		public HtmlSnapConnectionPoint(IConnectionPointContainer container)
		{
			this.container = container;
		}

		// A copy, so that a sink may be unadvised while the others are being called.
		public _IHtmlSnapEvents[] Sinks
		{
			get { lock (sinks) return new List<_IHtmlSnapEvents>(sinks.Values).ToArray(); }
		}

		public void GetConnectionInterface(out Guid pIID)
		{
			pIID = typeof(_IHtmlSnapEvents).GUID;
		}

		public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
		{
			ppCPC = container;
		}

		public void Advise(object pUnkSink, out int pdwCookie)
		{
			_IHtmlSnapEvents sink = pUnkSink as _IHtmlSnapEvents;
			if (sink == null)
				throw new COMException("The sink does not implement _IHtmlSnapEvents.", CannotConnect);
			lock (sinks)
			{
				pdwCookie = ++lastCookie;
				sinks.Add(pdwCookie, sink);
			}
		}

		public void Unadvise(int dwCookie)
		{
			lock (sinks)
			{
				if (!sinks.Remove(dwCookie))
					throw new COMException("No sink is advised with this cookie.", NoConnection);
			}
		}

		public void EnumConnections(out IEnumConnections ppEnum)
		{
			List<CONNECTDATA> connections = new List<CONNECTDATA>();
			lock (sinks)
			{
				foreach (KeyValuePair<int, _IHtmlSnapEvents> sink in sinks)
					connections.Add(new CONNECTDATA { pUnk = sink.Value, dwCookie = sink.Key });
			}
			ppEnum = new ConnectionEnumerator(connections.ToArray());
		}
	}

	// Steps through a fixed list as a COM enumerator does: Next hands out up to celt items and
	// returns S_FALSE (1) when fewer were left.
	public class ListEnumerator<T>
	{
		protected T[] items;
		protected int position;

		protected ListEnumerator(T[] items)
		{
			this.items = items;
		}

		public int Next(int celt, T[] rgelt, IntPtr pceltFetched)
		{
			int fetched = 0;
			while (fetched < celt && position < items.Length)
				rgelt[fetched++] = items[position++];
			if (pceltFetched != IntPtr.Zero)
				Marshal.WriteInt32(pceltFetched, fetched);
			return fetched == celt ? 0 : 1;
		}

		public int Skip(int celt)
		{
			int skipped = Math.Min(celt, items.Length - position);
			position += skipped;
			return skipped == celt ? 0 : 1;
		}

		public void Reset()
		{
			position = 0;
		}
	}

	public class ConnectionEnumerator : ListEnumerator<CONNECTDATA>, IEnumConnections
	{
		public ConnectionEnumerator(CONNECTDATA[] connections) : base(connections) { }

		public void Clone(out IEnumConnections ppenum)
		{
			ppenum = new ConnectionEnumerator(items) { position = position };
		}
	}

	public class ConnectionPointEnumerator : ListEnumerator<IConnectionPoint>, IEnumConnectionPoints
	{
		public ConnectionPointEnumerator(IConnectionPoint[] points) : base(points) { }

		public void Clone(out IEnumConnectionPoints ppenum)
		{
			ppenum = new ConnectionPointEnumerator(items) { position = position };
		}
	}
}
