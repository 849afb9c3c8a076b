using System;
using System.Data;
using TelvoNia;

namespace Example
{
	// The data back end on the SQL Server stand-in: start (the directory and its Sample database are made on the
	// first start), create and open a database, write a goal and a to-do under it, and show what it holds.
	static class TelvoNiaExample
	{
		public static int Run(string[] args)
		{
			string prefsFolder = args.Length > 1 ? args[1] : "003_TelvoNia/data";
			TelvoNia.TelvoNia db = new TelvoNia.TelvoNia(false, prefsFolder);
			MproAppEx_ app = db.MproAppEx;
			app.MproAppExError += (a, e) => Console.WriteLine("error: " + (e.IsException ? e.Ex.Message : e.Error));
			app.MproAppExBeginWait += delegate { };
			app.MproAppExEndWait += delegate { };
			app.MproAppExCloseDatabase += delegate { };
			app.MproAppExShowProgress += delegate { };
			app.MproAppExHideProgress += delegate { };
			db.MproItemUpdated += delegate { };
			db.MproItemDeleted += delegate { };
			app.Database = db;
			if (!db.ConnectionOK)
			{
				Console.WriteLine("No connection: " + db.LastError);
				return 1;
			}

			int ix = db.CreateDatabase("Plan A", "The example's plan");
			db.OpenDatabase(ix);
			MproGoal goal = new MproGoal(app);
			goal.Create();
			goal.Title = "Launch";
			goal.Update();
			MproTodo todo = new MproTodo(app);
			todo.Create();
			todo.Title = "Write brief";
			todo.SetVal("goal", goal.Id);
			goal.Load(goal.Id);
			todo.Load(todo.Id);

			Console.WriteLine("Directory:");
			foreach (DataRow row in db.Directory.Tables["dir"].Rows)
				Console.WriteLine("  " + row["name"] + " (" + row["dbname"] + ")");
			Console.WriteLine("Open: " + db.ActiveDbName + ", goal: " + goal.Title + ", its to-dos: " + goal.Todos);
			Console.WriteLine("To-do: " + todo.Title + ", its goal: " + db.GetGoalTitle(todo.Goal));
			db.CloseDatabase();
			return 0;
		}
	}
}
