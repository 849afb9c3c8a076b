// Stand-in for the GroupWise client's session object (GroupwareTypeLibrary.GWSession6Class): a post office kept
// in memory for the life of the process. A mailbox is made at its first login, with the password given then.
using System;
using System.Collections.Generic;

namespace GroupwareTypeLibrary
{
	public class GWSession6Class : GWSession6
	{
		private static Dictionary<string, Account> postOffice = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
		private Account account = null;

		public object Login(object userId, object arg2, object password, object arg4, object arg5)
		{
			string user = userId == null ? Environment.UserName : (string)userId;
			lock (postOffice)
			{
				Account a;
				if (!postOffice.TryGetValue(user, out a))
				{
					a = new Account(user, (string)password);
					postOffice.Add(user, a);
				}
				else if (password != null && (string)password != a.Password)
					throw new UnauthorizedAccessException("Wrong password for " + user);
				account = a;
			}
			return account;
		}

		public void Quit()
		{
			account = null;
		}
	}
}
