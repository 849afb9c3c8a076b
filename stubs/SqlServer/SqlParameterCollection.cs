// Stand-in for System.Data.SqlClient.SqlParameterCollection and the SqlParameter that
// AddWithValue returns (stubs/SqlServer): named values a SqlCommand binds when it runs. Only
// the members the library calls are here.
using System;
using System.Collections.Generic;

namespace System.Data.SqlClient
{
	public sealed class SqlParameterCollection
	{
		private List<SqlParameter> items = new List<SqlParameter>();

		public int Count
		{
			get { return items.Count; }
		}

		public SqlParameter AddWithValue(string parameterName, object value)
		{
			SqlParameter p = new SqlParameter(parameterName, value);
			items.Add(p);
			return p;
		}

		public void Clear()
		{
			items.Clear();
		}

		// Names compare without case, and "x" stands for "@x", as in SQL Server.
		internal SqlParameter Find(string parameterName)
		{
			foreach (SqlParameter p in items)
			{
				if (string.Equals(p.ParameterName, SqlParameter.Normalize(parameterName), StringComparison.OrdinalIgnoreCase))
					return p;
			}
			return null;
		}
	}

	public sealed class SqlParameter
	{
		private string parameterName;
		private object value;

		internal SqlParameter(string parameterName, object value)
		{
			this.parameterName = Normalize(parameterName);
			this.value = value;
		}

		internal static string Normalize(string name)
		{
			return name.StartsWith("@") ? name : "@" + name;
		}

		public string ParameterName
		{
			get { return parameterName; }
		}

		public object Value
		{
			get { return value; }
		}
	}
}
