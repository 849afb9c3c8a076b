// Stand-in for the folders of a GroupWise mailbox as the client's COM type library shows them (the folder list,
// Folder6, a folder's Messages and the MessageList that Find returns), kept in memory. The Calendar shows every
// calendar item (task or appointment) of the mailbox, whichever folder holds it.
using System;
using System.Collections.Generic;

namespace GroupwareTypeLibrary
{
	internal class Folders : DIGWFolders
	{
		private Account account;
		private List<Folder> list = new List<Folder>();

		internal Folders(Account account)
		{
			this.account = account;
		}

		// The folder of that name, or null.
		public object ItemByName(string name)
		{
			return list.Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		// Makes a folder; the second argument is not used.
		public object Add(string name, string arg2)
		{
			if (ItemByName(name) != null)
				throw new ArgumentException("A folder named " + name + " exists");
			Folder f = new Folder(account, name);
			list.Add(f);
			return f;
		}
	}

	internal class Folder : Folder6
	{
		private Account account;
		private string name;

		internal Folder(Account account, string name)
		{
			this.account = account;
			this.name = name;
		}

		internal string Name
		{
			get { return name; }
		}

		public object Messages
		{
			get { return new Messages(account, this); }
		}

		internal List<Message> Items()
		{
			if (name == "Calendar")
				return new List<Message>(account.Items);
			return account.Items.FindAll(m => m.Folder == this);
		}
	}

	internal class Messages : Messages2, DIGWMessages
	{
		private Account account;
		private Folder folder;

		internal Messages(Account account, Folder folder)
		{
			this.account = account;
			this.folder = folder;
		}

		// Makes a task (GW.MESSAGE.TASK) or an appointment (GW.MESSAGE.APPOINTMENT) in the folder; the third argument is not used.
		public object Add(string className, int boxType, object arg3)
		{
			Message m;
			switch (className)
			{
				case "GW.MESSAGE.TASK":
					m = new TaskItem(account, folder, (MessageBoxTypeConstants)boxType);
					break;
				case "GW.MESSAGE.APPOINTMENT":
					m = new AppointmentItem(account, folder, (MessageBoxTypeConstants)boxType);
					break;
				default:
					throw new ArgumentException("Unknown message class " + className);
			}
			account.Items.Add(m);
			return m;
		}

		public int Count
		{
			get { return folder.Items().Count; }
		}

		// 1-based, like the type library's collections.
		public object Item(int index)
		{
			return folder.Items()[index - 1];
		}

		// Terms joined by AND, in parentheses: ACCEPTED, TASK, APPOINTMENT, MODIFY_DATE>=yyyy/MM/dd AT HH:mm:ss.
		public MessageList Find(string condition)
		{
			List<Message> found = folder.Items();
			foreach (string t in condition.Trim().TrimStart('(').TrimEnd(')').Split(new string[] { " AND " }, StringSplitOptions.None))
			{
				string term = t.Trim();
				if (term == "ACCEPTED")
					found = found.FindAll(m => m.Accepted);
				else if (term == "TASK")
					found = found.FindAll(m => m is TaskItem);
				else if (term == "APPOINTMENT")
					found = found.FindAll(m => m is AppointmentItem);
				else if (term.StartsWith("MODIFY_DATE>="))
				{
					DateTime since = DateTime.ParseExact(term.Substring(13), "yyyy/MM/dd 'AT' HH:mm:ss", null);
					found = found.FindAll(m => m.ModifiedDate >= since);
				}
				else
					throw new ArgumentException("Unsupported condition " + term);
			}
			return new FoundMessages(found);
		}
	}

	internal class FoundMessages : MessageList
	{
		private List<Message> list;

		internal FoundMessages(List<Message> list)
		{
			this.list = list;
		}

		public int Count
		{
			get { return list.Count; }
		}

		// 1-based, like the type library's collections.
		public object Item(int index)
		{
			return list[index - 1];
		}
	}
}
