// Stand-in for the items of a GroupWise mailbox as the client's COM type library shows them (Task6, Appointment7,
// their formatted texts and custom fields), kept in memory. Every change stamps the item's modified date with the
// clock of this machine, which stands for the server's.
using System;
using System.Collections.Generic;

namespace GroupwareTypeLibrary
{
	internal abstract class Message
	{
		private Account account;
		private Folder folder;
		private string messageId = Guid.NewGuid().ToString("N");
		private MessageBoxTypeConstants boxType;
		private bool accepted;
		private FormattedText subject;
		private FormattedText bodyText;
		private Fields fields;
		private bool privateItem = false;
		private DateTime startDate;
		private DateTime modifiedDate;

		protected Message(Account account, Folder folder, MessageBoxTypeConstants boxType)
		{
			this.account = account;
			this.folder = folder;
			this.boxType = boxType;
			accepted = boxType == MessageBoxTypeConstants.egwPersonal; // an owner's own item needs no accepting
			subject = new FormattedText(this);
			bodyText = new FormattedText(this);
			fields = new Fields(this, (FieldDefinitions)account.FieldDefinitions);
			Touch();
		}

		internal Folder Folder
		{
			get { return folder; }
		}

		internal void Touch()
		{
			modifiedDate = DateTime.Now;
		}

		public bool Accepted
		{
			get { return accepted; }
		}

		public object BodyText
		{
			get { return bodyText; }
		}

		public MessageBoxTypeConstants BoxType
		{
			get { return boxType; }
		}

		public void Delete()
		{
			account.Items.Remove(this);
		}

		public object Fields
		{
			get { return fields; }
		}

		public string MessageID
		{
			get { return messageId; }
		}

		public DateTime ModifiedDate
		{
			get { return modifiedDate; }
		}

		public bool Private
		{
			get { return privateItem; }
			set { privateItem = value; Touch(); }
		}

		// Items are made by the mailbox's owner.
		public object Sender
		{
			get { return account.Owner; }
		}

		public DateTime StartDate
		{
			get { return startDate; }
			set { startDate = value; Touch(); }
		}

		public object Subject
		{
			get { return subject; }
		}
	}

	internal class TaskItem : Message, Task6
	{
		private bool completed = false;
		private DateTime dueDate;
		private int taskPriority = 0;

		internal TaskItem(Account account, Folder folder, MessageBoxTypeConstants boxType) : base(account, folder, boxType)
		{
		}

		public bool Completed
		{
			get { return completed; }
			set { completed = value; Touch(); }
		}

		public DateTime DueDate
		{
			get { return dueDate; }
			set { dueDate = value; Touch(); }
		}

		public int TaskPriority
		{
			get { return taskPriority; }
			set { taskPriority = value; Touch(); }
		}
	}

	internal class AppointmentItem : Message, Appointment7
	{
		private DateTime endDate;
		private string place = "";

		internal AppointmentItem(Account account, Folder folder, MessageBoxTypeConstants boxType) : base(account, folder, boxType)
		{
		}

		public DateTime EndDate
		{
			get { return endDate; }
			set { endDate = value; Touch(); }
		}

		public string Place
		{
			get { return place; }
			set { place = value; Touch(); }
		}
	}

	// A subject or body: the text is kept as given (the stand-in renders no RTF), so both views read it back.
	internal class FormattedText : DIGWFormattedText
	{
		private Message message;
		private string text = "";

		internal FormattedText(Message message)
		{
			this.message = message;
		}

		public string PlainText
		{
			get { return text; }
			set { text = value; message.Touch(); }
		}

		public string RTF
		{
			get { return text; }
			set { text = value; message.Touch(); }
		}
	}

	// An item's custom fields: each needs a field definition of the mailbox with its name and type.
	internal class Fields : DIGWFields
	{
		private Message message;
		private FieldDefinitions definitions;
		private List<Field> list = new List<Field>();

		internal Fields(Message message, FieldDefinitions definitions)
		{
			this.message = message;
			this.definitions = definitions;
		}

		// Sets the field, adding it when the item lacks it.
		public void Add(string name, FieldTypeConstants type, object value)
		{
			FieldDefinition d = (FieldDefinition)definitions.Item(name, type);
			if (d == null)
				throw new ArgumentException("No field definition " + name);
			Field f = (Field)Item(name, type);
			if (f == null)
			{
				f = new Field(this, d);
				list.Add(f);
			}
			f.Value = value;
			message.Touch();
		}

		public int Count
		{
			get { return list.Count; }
		}

		// The field of that name and type, or null.
		public object Item(string name, FieldTypeConstants type)
		{
			object d = definitions.Item(name, type);
			return list.Find(f => f.Definition == d);
		}

		internal void Remove(Field f)
		{
			list.Remove(f);
			message.Touch();
		}
	}

	internal class Field : DIGWField
	{
		private Fields fields;
		private FieldDefinition definition;
		private object value;

		internal Field(Fields fields, FieldDefinition definition)
		{
			this.fields = fields;
			this.definition = definition;
		}

		internal FieldDefinition Definition
		{
			get { return definition; }
		}

		public object Value
		{
			get { return value; }
			internal set { this.value = value; }
		}

		public void Delete()
		{
			fields.Remove(this);
		}
	}
}
