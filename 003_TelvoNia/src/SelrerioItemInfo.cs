/*
 * Holds an item's data type and Guid, set once by the constructor and exposed read-only.
 */
using System;

namespace TelvoNia
{
	public class SelrerioItemInfo
	{
		private MproDataType	dataType;
		private Guid			guid;

		public SelrerioItemInfo(MproDataType d, Guid g) {
			dataType = d;
			guid = g;
		}

		public MproDataType DataType {
			get { return dataType; }
		}

		public Guid Id {
			get { return guid; }
		}


	}
}
