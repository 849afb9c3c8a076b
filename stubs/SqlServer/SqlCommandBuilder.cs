// Stand-in for System.Data.SqlClient.SqlCommandBuilder (stubs/SqlServer): the library uses it
// only to quote and unquote identifiers in SQL Server's [bracket] style, which SQLite reads too.
using System;

namespace System.Data.SqlClient
{
	public sealed class SqlCommandBuilder : IDisposable
	{
		// "a]b" becomes "[a]]b]".
		public string QuoteIdentifier(string unquotedIdentifier)
		{
			if (unquotedIdentifier == null)
				throw new ArgumentNullException("unquotedIdentifier");
			return "[" + unquotedIdentifier.Replace("]", "]]") + "]";
		}

		// "[a]]b]" becomes "a]b"; a name without brackets comes back as it is.
		public string UnquoteIdentifier(string quotedIdentifier)
		{
			if (quotedIdentifier == null)
				throw new ArgumentNullException("quotedIdentifier");
			if (quotedIdentifier.Length >= 2 && quotedIdentifier.StartsWith("[") && quotedIdentifier.EndsWith("]"))
				return quotedIdentifier.Substring(1, quotedIdentifier.Length - 2).Replace("]]", "]");
			return quotedIdentifier;
		}

		// The builder holds no adapter or connection.
		public void Dispose()
		{
		}
	}
}
