/*
 * Ends the process selected by the first argument, closing the alert's main window if it responds
 * and killing it otherwise.
 */
using System.Diagnostics;
using System.Security.Permissions;


namespace MproHelper
{
	class Program
	{
		static void Main(string[] args)
		{
			// With no argument or no running match, an exception is thrown and the empty catch
			// lets the program exit silently.
			try
			{
				switch (args[0])
				{
					case ("KillManagePro"):
						{
							Process[] proc1 = Process.GetProcessesByName("ManagePro");
							proc1[0].Kill();
							break;
						}

					case ("KillAlert"):
						{
							Process[] proc1 = Process.GetProcessesByName("Mpro7Alert");
							if (proc1[0].Responding)
							{
								proc1[0].CloseMainWindow();
							}
							else { proc1[0].Kill(); }
							break;
						}
				}
			}
			catch { }


		}

	}
}
