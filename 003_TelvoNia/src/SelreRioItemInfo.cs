using System;

namespace TelvoNia
{
	/// <summary>
	/// An immutable pair of data type and id that names an item without loading it.
	/// </summary>
	public class SelrerioItemInfo
	{
		private SelrerioDataType	dataType;
		private Guid			guid;

		public SelrerioItemInfo(SelrerioDataType d, Guid g) {
			dataType = d;
			guid = g;
		}

		public SelrerioDataType DataType {
			get { return dataType; }
		}

		public Guid Id {
			get { return guid; }
		}


	}
}
