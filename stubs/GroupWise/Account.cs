// Stand-in for a GroupWise mailbox as the client's COM type library shows it (Account7, its owner's address and
// its custom field definitions), kept in memory. A new mailbox holds the folders Calendar and Contacts.
using System;
using System.Collections.Generic;

namespace GroupwareTypeLibrary
{
	internal class Account : Account7
	{
		private string password;
		private Address owner;
		private Folders folders;
		private FieldDefinitions fieldDefinitions = new FieldDefinitions();
		private List<Message> items = new List<Message>();

		internal Account(string user, string password)
		{
			this.password = password;
			owner = new Address(user.ToLowerInvariant() + "@localhost");
			folders = new Folders(this);
			folders.Add("Calendar", "");
			folders.Add("Contacts", "");
		}

		internal string Password
		{
			get { return password; }
		}

		// Every item of the mailbox, whichever folder holds it.
		internal List<Message> Items
		{
			get { return items; }
		}

		public object AllFolders
		{
			get { return folders; }
		}

		public object FieldDefinitions
		{
			get { return fieldDefinitions; }
		}

		public object GetMessage(string messageId)
		{
			return items.Find(m => m.MessageID == messageId);
		}

		public object Owner
		{
			get { return owner; }
		}
	}

	internal class Address : DIGWAddress
	{
		private string eMailAddress;

		internal Address(string eMailAddress)
		{
			this.eMailAddress = eMailAddress;
		}

		public string EMailAddress
		{
			get { return eMailAddress; }
		}
	}

	internal class FieldDefinitions : DIGWFieldDefinitions
	{
		private List<FieldDefinition> list = new List<FieldDefinition>();

		public void Add(string name, FieldTypeConstants type)
		{
			if (list.Exists(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase)))
				throw new ArgumentException("The field " + name + " is already defined");
			list.Add(new FieldDefinition(name, type));
		}

		// The definition of that name and type (given as the enum or its number), or null.
		public object Item(string name, object type)
		{
			int t = Convert.ToInt32(type);
			return list.Find(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase) && (int)d.Type == t);
		}
	}

	internal class FieldDefinition : FieldDefinition2
	{
		private string name;
		private FieldTypeConstants type;

		internal FieldDefinition(string name, FieldTypeConstants type)
		{
			this.name = name;
			this.type = type;
		}

		internal string Name
		{
			get { return name; }
		}

		internal FieldTypeConstants Type
		{
			get { return type; }
		}
	}
}
