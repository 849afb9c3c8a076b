/*
 * Wraps each operation of a remote SOAP service as a blocking method that packs its arguments into
 * an object array and passes them to SoapHttpClientProtocol.Invoke under the operation's name.
 * Invoke serializes that array, in parameter order, into a document/literal request, posts it, and
 * returns the response parts as an object array whose element 0 is the return value. Methods with
 * a result cast that element, and void methods discard it. A server fault surfaces as a
 * SoapException and a transport failure as a WebException, both thrown out of the calling method.
 */
using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace TelvoNia.Mpro7Net
{
	/// <summary>
	/// Client proxy of the remote web service (SOAP 1.1, document/literal), as a web reference
	/// generates it. The first argument of every call is the session guid that CreateApp opened.
	/// </summary>
	[WebServiceBinding(Name = "ServiceSoap", Namespace = Namespace)]
	[DesignerCategory("code")]
	public class Service : SoapHttpClientProtocol
	{
		/// <summary>
		/// Both requests and responses use this namespace. Each SOAP action is this value with the
		/// operation name appended, so changing it changes every action header and element
		/// namespace at once.
		/// </summary>
		public const string Namespace = "http://tempuri.org/";

		/// <summary>
		/// The string passed to Invoke must equal this method's own name, because Invoke finds the
		/// method's SOAP attributes and parameter list by that name.
		/// </summary>
		[SoapDocumentMethod(Namespace + "AuditList", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public void AuditList(Guid app, byte[] fields, byte[] headers, Guid id, string dataType)
		{
			// The array is matched to the parameters by position, so its order must follow the
			// signature exactly. The byte arrays are sent as base64 text.
			this.Invoke("AuditList", new object[] { app, fields, headers, id, dataType });
		}

		[SoapDocumentMethod(Namespace + "CacheSubGoals", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public byte[] CacheSubGoals(Guid app, byte[] parents, bool hideDone, Guid viewFilter, Guid activeFilter, Guid leadPerson, Guid strategicGoal)
		{
			// Invoke returns the response parts, and element 0 holds the return value.
			object[] results = this.Invoke("CacheSubGoals", new object[] { app, parents, hideDone, viewFilter, activeFilter, leadPerson, strategicGoal });
			// A missing or nil result element makes the cast yield null, not throw, so callers
			// must handle a null array.
			return (byte[])results[0];
		}

		[SoapDocumentMethod(Namespace + "CacheSubGoalsEx", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public byte[] CacheSubGoalsEx(Guid app, byte[] parents, bool hideDone, Guid viewFilter, Guid activeFilter, Guid leadPerson, Guid strategicGoal, string fields)
		{
			// The arguments are the same as for CacheSubGoals, with the fields string appended as
			// the last element.
			object[] results = this.Invoke("CacheSubGoalsEx", new object[] { app, parents, hideDone, viewFilter, activeFilter, leadPerson, strategicGoal, fields });
			return (byte[])results[0];
		}

		[SoapDocumentMethod(Namespace + "CacheSubGoalsToLevel", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public byte[] CacheSubGoalsToLevel(Guid app, byte[] parents, bool hideDone, Guid viewFilter, Guid activeFilter, Guid leadPerson, string slvl, Guid strategicGoal)
		{
			// Here slvl sits between leadPerson and strategicGoal, so argument lists cannot be
			// copied between this and CacheSubGoals by position.
			object[] results = this.Invoke("CacheSubGoalsToLevel", new object[] { app, parents, hideDone, viewFilter, activeFilter, leadPerson, slvl, strategicGoal });
			return (byte[])results[0];
		}

		[SoapDocumentMethod(Namespace + "CacheSubGoalsToLevelEx", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public byte[] CacheSubGoalsToLevelEx(Guid app, byte[] parents, bool hideDone, Guid viewFilter, Guid activeFilter, Guid leadPerson, string slvl, Guid strategicGoal, string fields)
		{
			// The order matches CacheSubGoalsToLevel, with fields appended last.
			object[] results = this.Invoke("CacheSubGoalsToLevelEx", new object[] { app, parents, hideDone, viewFilter, activeFilter, leadPerson, slvl, strategicGoal, fields });
			return (byte[])results[0];
		}

		[SoapDocumentMethod(Namespace + "CallMethod", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public void CallMethod(Guid app, string xml)
		{
			// Nothing is read back. Only an exception shows that the call failed.
			this.Invoke("CallMethod", new object[] { app, xml });
		}

		[SoapDocumentMethod(Namespace + "CreateApp", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public string CreateApp(Guid app, string xml)
		{
			object[] results = this.Invoke("CreateApp", new object[] { app, xml });
			// The reply is text, and this code neither parses nor checks it.
			return (string)results[0];
		}

		[SoapDocumentMethod(Namespace + "DestroyApp", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public void DestroyApp(Guid app)
		{
			// This is a one-way call with no result, like CallMethod.
			this.Invoke("DestroyApp", new object[] { app });
		}

		[SoapDocumentMethod(Namespace + "GetDataSet", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public byte[] GetDataSet(Guid app, string xml)
		{
			// This name and GetDataset below differ only in letter case. They are separate SOAP
			// actions with different parameters, so a call to the wrong one sends the wrong
			// request shape.
			object[] results = this.Invoke("GetDataSet", new object[] { app, xml });
			return (byte[])results[0];
		}

		[SoapDocumentMethod(Namespace + "GetDataset", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public byte[] GetDataset(Guid app, string dataType, byte[] fields, byte[] ids)
		{
			// dataType comes before the two byte arrays here, while AuditList puts its byte arrays
			// first.
			object[] results = this.Invoke("GetDataset", new object[] { app, dataType, fields, ids });
			return (byte[])results[0];
		}

		[SoapDocumentMethod(Namespace + "GetObject", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public object GetObject(Guid app, string xml)
		{
			// The result is declared as object, so callers must cast it to whatever type the
			// response carries.
			object[] results = this.Invoke("GetObject", new object[] { app, xml });
			return (object)results[0];
		}

		[SoapDocumentMethod(Namespace + "GetRecordList", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public byte[] GetRecordList(Guid app, string dataType, Guid user, byte[] ids, bool excludeCreator)
		{
			// excludeCreator is sent as a boolean element after ids.
			object[] results = this.Invoke("GetRecordList", new object[] { app, dataType, user, ids, excludeCreator });
			return (byte[])results[0];
		}

		[SoapDocumentMethod(Namespace + "GetSubGoals", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public byte[] GetSubGoals(Guid app, Guid parent, bool visible, bool hideDone)
		{
			// visible and hideDone follow parent in this order, and GetTopLevelGoals keeps the
			// same pair without a parent.
			object[] results = this.Invoke("GetSubGoals", new object[] { app, parent, visible, hideDone });
			return (byte[])results[0];
		}

		[SoapDocumentMethod(Namespace + "GetTopLevelGoals", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public byte[] GetTopLevelGoals(Guid app, bool visible, bool hideDone)
		{
			object[] results = this.Invoke("GetTopLevelGoals", new object[] { app, visible, hideDone });
			return (byte[])results[0];
		}

		[SoapDocumentMethod(Namespace + "GetUserGoalsExList", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public byte[] GetUserGoalsExList(Guid app, byte[] guidList)
		{
			// The guid list travels as one byte array, not as an array of Guid values.
			object[] results = this.Invoke("GetUserGoalsExList", new object[] { app, guidList });
			return (byte[])results[0];
		}

		[SoapDocumentMethod(Namespace + "GetUserGoalsProgressList", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public byte[] GetUserGoalsProgressList(Guid app, byte[] guidList)
		{
			// This has the same shape as GetUserGoalsExList, and only the action name differs.
			object[] results = this.Invoke("GetUserGoalsProgressList", new object[] { app, guidList });
			return (byte[])results[0];
		}

		[SoapDocumentMethod(Namespace + "GetZipData", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public object GetZipData(Guid app, string xml)
		{
			object[] results = this.Invoke("GetZipData", new object[] { app, xml });
			// Like GetObject, the result is untyped and the caller casts it.
			return (object)results[0];
		}

		[SoapDocumentMethod(Namespace + "InsertItem", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public byte[] InsertItem(Guid app, string dataType, Guid guid)
		{
			object[] results = this.Invoke("InsertItem", new object[] { app, dataType, guid });
			// InsertItem and LoadItem take identical arguments, so the action name alone decides
			// whether the server inserts or loads.
			return (byte[])results[0];
		}

		[SoapDocumentMethod(Namespace + "LoadItem", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public byte[] LoadItem(Guid app, string dataType, Guid guid)
		{
			object[] results = this.Invoke("LoadItem", new object[] { app, dataType, guid });
			return (byte[])results[0];
		}

		[SoapDocumentMethod(Namespace + "Poll", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public string Poll(Guid app)
		{
			object[] results = this.Invoke("Poll", new object[] { app });
			// The result string is passed through unchanged, so callers must check it themselves.
			return (string)results[0];
		}

		[SoapDocumentMethod(Namespace + "ProcessSyncReturn", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public string ProcessSyncReturn(Guid app, string xml, string syncType)
		{
			// syncType goes after xml, so the two strings must not be swapped.
			object[] results = this.Invoke("ProcessSyncReturn", new object[] { app, xml, syncType });
			return (string)results[0];
		}

		[SoapDocumentMethod(Namespace + "SearchAllGoalsEx", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public byte[] SearchAllGoalsEx(Guid app, byte[] fields, string[] keyWords, string opt, bool isFlatList, bool documents, Guid viewFilter, Guid activeFilter, Guid user, Guid group, bool hideDone)
		{
			// This method takes eleven arguments. keyWords is serialized as a repeated string
			// element, and the positions of the flag and guid arguments must match the signature.
			object[] results = this.Invoke("SearchAllGoalsEx", new object[] { app, fields, keyWords, opt, isFlatList, documents, viewFilter, activeFilter, user, group, hideDone });
			return (byte[])results[0];
		}

		[SoapDocumentMethod(Namespace + "SearchRecordsEx", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public byte[] SearchRecordsEx(Guid app, string dataType, byte[] fields, string[] keyWords, string opt, bool documents)
		{
			// The argument order is dataType, fields, keyWords, opt, documents, which differs from
			// SearchAllGoalsEx, where fields comes right after app.
			object[] results = this.Invoke("SearchRecordsEx", new object[] { app, dataType, fields, keyWords, opt, documents });
			return (byte[])results[0];
		}

		[SoapDocumentMethod(Namespace + "SetActiveGroup", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public void SetActiveGroup(Guid app, Guid group)
		{
			// SetActiveGroup, SetActiveUser, SetActiveUsersGroup and SetLoginUser all send one
			// guid after app. Only the action name tells them apart.
			this.Invoke("SetActiveGroup", new object[] { app, group });
		}

		[SoapDocumentMethod(Namespace + "SetActiveUser", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public void SetActiveUser(Guid app, Guid user)
		{
			this.Invoke("SetActiveUser", new object[] { app, user });
		}

		[SoapDocumentMethod(Namespace + "SetActiveUsersGroup", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public void SetActiveUsersGroup(Guid app, Guid group)
		{
			this.Invoke("SetActiveUsersGroup", new object[] { app, group });
		}

		[SoapDocumentMethod(Namespace + "SetGoalArrayOrder", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public void SetGoalArrayOrder(Guid app, Guid guid, byte[] order)
		{
			// order is sent as a byte array after the guid of the item being reordered.
			this.Invoke("SetGoalArrayOrder", new object[] { app, guid, order });
		}

		[SoapDocumentMethod(Namespace + "SetHolidays", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public void SetHolidays(Guid app, byte[] holidays)
		{
			// holidays travels as one byte array.
			this.Invoke("SetHolidays", new object[] { app, holidays });
		}

		[SoapDocumentMethod(Namespace + "SetLoginUser", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public void SetLoginUser(Guid app, Guid user)
		{
			this.Invoke("SetLoginUser", new object[] { app, user });
		}

		[SoapDocumentMethod(Namespace + "UpdateGoal", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public void UpdateGoal(Guid app, byte[] values, byte[] changed, Guid id)
		{
			// values and changed are sent side by side before the target id. UpdateProgress and
			// UpdateTimeCard use the same four-argument shape.
			this.Invoke("UpdateGoal", new object[] { app, values, changed, id });
		}

		[SoapDocumentMethod(Namespace + "UpdateItem", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public void UpdateItem(Guid app, string dataType, byte[] values, byte[] changed, Guid id)
		{
			// This is the only update call with a dataType, and it goes between app and values.
			this.Invoke("UpdateItem", new object[] { app, dataType, values, changed, id });
		}

		[SoapDocumentMethod(Namespace + "UpdateProgress", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public void UpdateProgress(Guid app, byte[] values, byte[] changed, Guid id)
		{
			// Only the action name separates this call from UpdateGoal and UpdateTimeCard.
			this.Invoke("UpdateProgress", new object[] { app, values, changed, id });
		}

		[SoapDocumentMethod(Namespace + "UpdateTimeCard", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
		public void UpdateTimeCard(Guid app, byte[] values, byte[] changed, Guid id)
		{
			// The reply is discarded, as with every update call in this class.
			this.Invoke("UpdateTimeCard", new object[] { app, values, changed, id });
		}
	}
}
