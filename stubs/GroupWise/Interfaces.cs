// Stand-in for the GroupWise client's COM type library (GroupwareTypeLibrary): the interfaces and enums that
// MproGroupWise uses, with only the members it calls. The GroupWise client is a host program that can't be had
// here; GWSession6Class and the classes behind these interfaces keep the mailboxes in memory.
using System;

namespace GroupwareTypeLibrary
{
	public enum FieldTypeConstants
	{
		egwString = 1
	}

	public enum MessageBoxTypeConstants
	{
		egwOutgoing = 1,
		egwPersonal = 2
	}

	public interface DIGWSession6
	{
		// Opens the mailbox of userId (the running client's user when null); the other arguments are not used.
		object Login(object userId, object arg2, object password, object arg4, object arg5);
		void Quit();
	}

	public interface GWSession6 : DIGWSession6
	{
	}

	public interface DIGWAccount7
	{
		object AllFolders { get; }
		object FieldDefinitions { get; }
		object GetMessage(string messageId);
		object Owner { get; }
	}

	public interface Account7 : DIGWAccount7
	{
	}

	public interface DIGWAddress
	{
		string EMailAddress { get; }
	}

	public interface DIGWFolders
	{
		object ItemByName(string name);
		object Add(string name, string arg2);
	}

	public interface DIGWFolder6
	{
		object Messages { get; }
	}

	public interface Folder6 : DIGWFolder6
	{
	}

	public interface DIGWMessages
	{
		object Add(string className, int boxType, object arg3);
		int Count { get; }
		MessageList Find(string condition);
		object Item(int index);
	}

	public interface DIGWMessages2
	{
		object Add(string className, int boxType, object arg3);
	}

	public interface Messages2 : DIGWMessages2
	{
	}

	public interface DIGWMessageList
	{
		int Count { get; }
		object Item(int index);
	}

	public interface MessageList : DIGWMessageList
	{
	}

	public interface DIGWTask6
	{
		bool Accepted { get; }
		object BodyText { get; }
		MessageBoxTypeConstants BoxType { get; }
		bool Completed { get; set; }
		void Delete();
		DateTime DueDate { get; set; }
		object Fields { get; }
		string MessageID { get; }
		bool Private { get; set; }
		object Sender { get; }
		DateTime StartDate { get; set; }
		object Subject { get; }
		int TaskPriority { get; set; }
	}

	public interface Task6 : DIGWTask6
	{
	}

	public interface DIGWAppointment7
	{
		bool Accepted { get; }
		object BodyText { get; }
		MessageBoxTypeConstants BoxType { get; }
		void Delete();
		DateTime EndDate { get; set; }
		object Fields { get; }
		string MessageID { get; }
		DateTime ModifiedDate { get; }
		string Place { get; set; }
		bool Private { get; set; }
		object Sender { get; }
		DateTime StartDate { get; set; }
		object Subject { get; }
	}

	public interface Appointment7 : DIGWAppointment7
	{
	}

	public interface DIGWFields
	{
		void Add(string name, FieldTypeConstants type, object value);
		int Count { get; }
		object Item(string name, FieldTypeConstants type);
	}

	public interface DIGWField
	{
		object Value { get; }
		void Delete();
	}

	public interface DIGWFieldDefinitions
	{
		void Add(string name, FieldTypeConstants type);
		object Item(string name, object type);
	}

	public interface FieldDefinition2
	{
	}

	public interface DIGWFormattedText
	{
		string PlainText { get; set; }
		string RTF { get; set; }
	}
}
