/*
 * Declares the TelvoNia exception and event signatures: an exception for an unsupported filter
 * match type, and delegates that hand the TelvoNia instance plus event arguments to handlers for
 * item updates, deletions and network events.
 */
using System;
using System.Data.Common;
using System;
using System.Web;
using Chilkat;


namespace TelvoNia
{
	public partial class TelvoNia
	{

        public class FilterMatchTypeNotSupported : System.Exception
        {
            public FilterMatchTypeNotSupported(string m)
                : base(m)
            {
            }
        }

        /// <summary>
        /// Definition of event triggered when data item is updated.
        /// </summary>
		public delegate void ItemUpdated(TelvoNia db, MproItemEventArgs e);

        /// <summary>
        /// Definition of event triggered when data item is deleted from database.
        /// </summary>
		public delegate void ItemDeleted(TelvoNia db, MproItemEventArgs e);

		public delegate void Mpro7NetEvent(TelvoNia db, Mpro7NetEventArgs e);
	}
}
