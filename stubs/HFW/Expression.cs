// Stand-in for the HFW expression evaluator that the calculated fields of 003_TelvoNia use.
// Only what they call: Eval of an arithmetic expression whose operands are written in braces,
// such as "{5}*{2}" or "({1}+{2})/{4}". The arithmetic is done by DataTable.Compute.
using System;
using System.Data;

namespace HFW
{
	public class Expression
	{
		public static double Eval(string expression)
		{
			using (DataTable table = new DataTable())
			{
				object result = table.Compute(expression.Replace("{", "").Replace("}", ""), "");
				return Convert.ToDouble(result);
			}
		}
	}
}
