using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TelvoNia;

namespace BackEnd.Tests
{
	// A database made through the library in SQL mode (Sql), served by the web service's stand-in (stubs/Mpro7Net, started
	// under mono on a free port of 127.0.0.1, stopped in Dispose), and clients started as the caller starts the remote
	// mode: a prefs folder with the stand-in's Mpro7Smart.XML enabling the service at that URL, new TelvoNia(true, prefs), events
	// subscribed, MproAppEx.Database set.
	public class RemoteService : IDisposable
	{
		public readonly TelvoNiaSession Sql = new TelvoNiaSession();
		public readonly string Url;
		readonly List<string> lines = new List<string>();
		readonly Process service;
		readonly List<RemoteClient> clients = new List<RemoteClient>();

		public RemoteService() : this(0) { }

		public RemoteService(int minBuild)
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			Url = "http://127.0.0.1:" + port + "/";
			string connection = Connection(Sql);
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Mpro7Net.exe")
				+ "\" port=" + port + " \"connection=" + connection + "\" minbuild=" + minBuild);
			psi.UseShellExecute = false;
			psi.RedirectStandardInput = true;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			service = Process.Start(psi);
			ManualResetEvent listening = new ManualResetEvent(false);
			DataReceivedEventHandler log = (o, e) =>
			{
				lock (lines) { if (e.Data != null) lines.Add(e.Data); }
				if (e.Data != null && e.Data.StartsWith("listening")) listening.Set();
			};
			service.OutputDataReceived += log;
			service.ErrorDataReceived += log;
			service.BeginOutputReadLine();
			service.BeginErrorReadLine();
			if (!listening.WaitOne(60000))
				throw new InvalidOperationException("The service stand-in did not start: " + string.Join("\n", ServiceLog));
		}

		// The connection string of a SQL-mode session's open database, as a web service on this machine opens it.
		public static string Connection(TelvoNiaSession s)
		{
			return "server=" + s.Folder + "/server;database=" + s.Db.ActiveDbDatabaseName + ";Integrated Security=SSPI;";
		}

		// The server side of the web service: new TelvoNia(true) opened with OpenDatabase(connection string) on
		// the database of a SQL-mode session, its errors collected in the session's Errors.
		public static TelvoNia.TelvoNia Server(TelvoNiaSession s)
		{
			TelvoNia.TelvoNia db = new TelvoNia.TelvoNia(true);
			RemoteClient.Subscribe(db, s.Errors);
			db.OpenDatabase(Connection(s));
			return db;
		}

		// What the stand-in wrote so far (its output and error lines).
		public string[] ServiceLog
		{
			get { lock (lines) return lines.ToArray(); }
		}

		// An operator line of the stand-in ("message <caption>|<text>", "shutdown <caption>|<text>").
		public void Say(string line)
		{
			service.StandardInput.WriteLine(line);
			service.StandardInput.Flush();
		}

		public RemoteClient Client()
		{
			RemoteClient c = new RemoteClient(Url);
			clients.Add(c);
			return c;
		}

		public void Dispose()
		{
			foreach (RemoteClient c in clients)
				c.Dispose();
			try
			{
				service.StandardInput.WriteLine("quit");
				service.StandardInput.Flush();
				if (!service.WaitForExit(10000))
					service.Kill();
			}
			catch { }
			service.Dispose();
			Sql.Dispose();
		}
	}

	public class RemoteClient : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "telvonia-remote-" + Guid.NewGuid().ToString("N"));
		public readonly List<string> Errors = new List<string>();
		public readonly List<string> Messages = new List<string>();
		public readonly List<bool> SyncNotifications = new List<bool>();
		public readonly TelvoNia.TelvoNia Db;
		public readonly MproAppEx_ App;

		public RemoteClient(string url)
		{
			Directory.CreateDirectory(Folder);
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "BackEnd.sln")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			string smart = File.ReadAllText(Path.Combine(dir, "stubs", "Mpro7Net", "Mpro7Smart.XML"));
			File.WriteAllText(Path.Combine(Folder, "Mpro7Smart.XML"), smart.Replace("http://127.0.0.1:8731/", url));
			Db = new TelvoNia.TelvoNia(true, Folder);
			App = Db.MproAppEx;
			Subscribe(Db, Errors);
			App.MproAppExMpro7NetMessage += (a, e) => Messages.Add(e.Caption + "|" + e.Message + "|" + e.IsShutDown);
			App.MproAppExMpro7NetSyncNotification += (a, e) => SyncNotifications.Add(e.ConfigSynced);
		}

		public static void Subscribe(TelvoNia.TelvoNia db, List<string> errors)
		{
			MproAppEx_ app = db.MproAppEx;
			app.MproAppExError += (a, e) => errors.Add(e.IsException ? e.Ex.ToString() : e.Error);
			app.MproAppExBeginWait += delegate { };
			app.MproAppExEndWait += delegate { };
			app.MproAppExCloseDatabase += delegate { };
			app.MproAppExShowProgress += delegate { };
			app.MproAppExHideProgress += delegate { };
			db.MproItemUpdated += delegate { };
			db.MproItemDeleted += delegate { };
			app.Database = db;
		}

		public void Dispose()
		{
			try { if (Db.IsOpen) Db.CloseDatabase(); } catch { }
			try { Directory.Delete(Folder, true); } catch { }
		}
	}
}
