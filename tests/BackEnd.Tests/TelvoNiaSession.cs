using System;
using System.Collections.Generic;
using System.IO;
using TelvoNia;
using Xunit;

// One test at a time: Mono's class loader has crashed the test host when collections loaded types in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackEnd.Tests
{
	// Starts the back end as its caller does: a prefs folder with sqlprefs.xml (the server folder in a fresh temp
	// folder, the templates of 003_TelvoNia/data), new TelvoNia(false, prefs), the session events subscribed and
	// MproAppEx.Database set; optionally a database created and opened through the library.
	public class TelvoNiaSession : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "telvonia-" + Guid.NewGuid().ToString("N"));
		public readonly List<string> Errors = new List<string>();
		public TelvoNia.TelvoNia Db;
		public MproAppEx_ App;

		public TelvoNiaSession() : this(true) { }

		public TelvoNiaSession(bool openDatabase)
		{
			Directory.CreateDirectory(Folder);
			string data = DataFolder();
			File.WriteAllText(Path.Combine(Folder, "sqlprefs.xml"),
				"<sqlprefs><server trustedconnection=\"true\" usedatapath=\"true\">" + Folder + "/server</server>" +
				"<datapath>" + Folder + "/server/</datapath><templatepath>" + data + "</templatepath>" +
				"<backuppath>" + data + "backup/</backuppath><template>" + data + "Mpro7Template.sql</template>" +
				"<dirtemplate>" + data + "MproDirectory.sql</dirtemplate><login></login><password></password></sqlprefs>");
			Start();
			if (openDatabase)
				Db.OpenDatabase(Db.CreateDatabase("Test", "A test database"));
		}

		public void Start()
		{
			Db = new TelvoNia.TelvoNia(false, Folder);
			App = Db.MproAppEx;
			App.MproAppExError += (a, e) => Errors.Add(e.IsException ? e.Ex.ToString() : e.Error);
			App.MproAppExBeginWait += delegate { };
			App.MproAppExEndWait += delegate { };
			App.MproAppExCloseDatabase += delegate { };
			App.MproAppExShowProgress += delegate { };
			App.MproAppExHideProgress += delegate { };
			Db.MproItemUpdated += delegate { };
			Db.MproItemDeleted += delegate { };
			App.Database = Db;
		}

		static string DataFolder()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "BackEnd.sln")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			return Path.Combine(dir, "003_TelvoNia", "data") + "/";
		}

		public void Dispose()
		{
			try { Db.CloseDatabase(); } catch { }
			try { Directory.Delete(Folder, true); } catch { }
		}
	}
}
