// Stand-in for the remote web service that Mpro7Smart.XML points the library at (a server that can't be had here):
// a console program answering the SOAP 1.1 requests of the client proxy TelvoNia.Mpro7Net.Service on 127.0.0.1
// through HttpListener. It holds one TelvoNia(true) opened on a database of this machine and hands each call to it.
// Settings (arguments key=value): port (default 8731), connection (the SQL Server stand-in's connection string,
// "server=<folder>;database=<db>;Integrated Security=SSPI;"), minbuild (the oldest client build let in, default 0).
// Operator lines on standard input: "message <caption>|<text>" and "shutdown <caption>|<text>" are sent to every
// session at its next poll; "quit" or the end of the input stops the service.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace Mpro7Net
{
	class Program
	{
		static int Main(string[] args)
		{
			Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			settings["port"] = "8731";
			settings["minbuild"] = "0";
			foreach (string a in args)
			{
				int eq = a.IndexOf('=');
				if (eq > 0)
					settings[a.Substring(0, eq)] = a.Substring(eq + 1);
			}
			if (!settings.ContainsKey("connection"))
			{
				Console.Error.WriteLine("usage: Mpro7Net.exe connection=\"server=<folder>;database=<db>;Integrated Security=SSPI;\" [port=8731] [minbuild=0]");
				return 2;
			}

			ServiceHost host = new ServiceHost(settings["connection"], Convert.ToInt32(settings["minbuild"]));
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + settings["port"] + "/");
			listener.Start();
			Console.WriteLine("listening on http://127.0.0.1:" + settings["port"] + "/");

			Thread console = new Thread(delegate()
			{
				string line;
				while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit")
				{
					host.Operator(line);
				}
				listener.Stop();
			});
			console.IsBackground = true;
			console.Start();

			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = listener.GetContext();
				}
				catch (HttpListenerException)
				{
					break;
				}
				catch (ObjectDisposedException)
				{
					break;
				}
				try
				{
					SoapEndpoint.Answer(ctx, host);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine(ex.Message);
				}
			}
			host.Close();
			return 0;
		}
	}
}
