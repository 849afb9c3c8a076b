// Part of the stand-in for the remote web service: reads a SOAP 1.1 document/literal request of the client proxy
// TelvoNia.Mpro7Net.Service and writes the answer (or a SOAP fault), with the proxy's own method signatures giving the
// element names and types, as the web service's generated serialisers would.
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using TelvoNia.Mpro7Net;

namespace Mpro7Net
{
	static class SoapEndpoint
	{
		const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

		public static void Answer(HttpListenerContext ctx, ServiceHost host)
		{
			MemoryStream body = new MemoryStream();
			try
			{
				MethodInfo method;
				object[] args;
				using (XmlReader reader = XmlReader.Create(ctx.Request.InputStream))
				{
					reader.ReadToFollowing("Body", SoapNamespace);
					reader.Read();
					reader.MoveToContent();
					method = typeof(Service).GetMethod(reader.LocalName);
					if (method == null || reader.NamespaceURI != Service.Namespace)
						throw new InvalidOperationException("Unknown method " + reader.LocalName);
					ParameterInfo[] ps = method.GetParameters();
					XmlReflectionMember[] members = new XmlReflectionMember[ps.Length];
					for (int i = 0; i < ps.Length; i++)
						members[i] = Member(ps[i].Name, ps[i].ParameterType);
					args = (object[])Serializer(method.Name, members).Deserialize(reader);
				}
				object result = host.Call(method.Name, args);

				XmlReflectionMember[] response = method.ReturnType == typeof(void)
					? new XmlReflectionMember[0]
					: new XmlReflectionMember[] { Member(method.Name + "Result", method.ReturnType) };
				using (XmlWriter w = Envelope(body))
				{
					Serializer(method.Name + "Response", response).Serialize(w, method.ReturnType == typeof(void) ? new object[0] : new object[] { result });
					w.WriteEndDocument();
				}
				ctx.Response.StatusCode = 200;
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex.Message);
				body = new MemoryStream();
				using (XmlWriter w = Envelope(body))
				{
					w.WriteStartElement("soap", "Fault", SoapNamespace);
					w.WriteElementString("faultcode", "soap:Server");
					w.WriteElementString("faultstring", ex.Message);
					w.WriteEndDocument();
				}
				ctx.Response.StatusCode = 500;
			}
			ctx.Response.ContentType = "text/xml; charset=utf-8";
			byte[] data = body.ToArray();
			ctx.Response.ContentLength64 = data.Length;
			ctx.Response.OutputStream.Write(data, 0, data.Length);
			ctx.Response.Close();
		}

		static XmlReflectionMember Member(string name, Type type)
		{
			XmlReflectionMember m = new XmlReflectionMember();
			m.MemberName = name;
			m.MemberType = type;
			return m;
		}

		static XmlSerializer Serializer(string element, XmlReflectionMember[] members)
		{
			XmlMembersMapping mapping = new XmlReflectionImporter().ImportMembersMapping(element, Service.Namespace, members, true);
			return XmlSerializer.FromMappings(new XmlMapping[] { mapping })[0];
		}

		// Starts the envelope and its body; the caller writes the body's element and ends the document.
		static XmlWriter Envelope(Stream stm)
		{
			XmlWriterSettings s = new XmlWriterSettings();
			s.Encoding = new UTF8Encoding(false);
			XmlWriter w = XmlWriter.Create(stm, s);
			w.WriteStartDocument();
			w.WriteStartElement("soap", "Envelope", SoapNamespace);
			w.WriteAttributeString("xmlns", "xsi", null, XmlSchema.InstanceNamespace);
			w.WriteAttributeString("xmlns", "xsd", null, XmlSchema.Namespace);
			w.WriteStartElement("soap", "Body", SoapNamespace);
			return w;
		}
	}
}
