/*
 * Starts MproHelper.exe under mono as a child process and checks its exit code. One test runs it
 * while a process named Mpro7Alert is alive, and KillAlert must end that process. The other runs
 * it with no argument, and with KillAlert when there is nothing to end.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace BackEnd.Tests
{
	public class MproHelperTests
	{
		static string HelperExe
		{
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MproHelper.exe"); }
		}

		static int RunHelper(params string[] args)
		{
			// Quoting the path keeps a path that contains spaces as one argument.
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + HelperExe + "\" " + string.Join(" ", args));
			psi.UseShellExecute = false;
			using (Process p = Process.Start(psi))
			{
				// If the helper has not exited within 30 seconds, reading ExitCode throws and the
				// test fails.
				p.WaitForExit(30000);
				return p.ExitCode;
			}
		}

		[Fact]
		public void KillAlertEndsTheAlertProcess()
		{
			// Mono names a process after its executable: a copy of sleep named Mpro7Alert stands for the alert tool.
			string dir = Path.Combine(Path.GetTempPath(), "mprohelper-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string exe = Path.Combine(dir, "Mpro7Alert");
			File.Copy("/bin/sleep", exe);
			// File.Copy does not carry the execute bit, so chmod sets it before the copy is
			// started.
			Process.Start("chmod", "+x \"" + exe + "\"").WaitForExit();
			using (Process target = Process.Start(new ProcessStartInfo(exe, "60") { UseShellExecute = false }))
			{
				// The process has to be found by name before the helper runs, or ending it would
				// prove nothing.
				Assert.NotEmpty(Process.GetProcessesByName("Mpro7Alert"));
				Assert.Equal(0, RunHelper("KillAlert"));
				Assert.True(target.WaitForExit(10000));
			}
			Directory.Delete(dir, true);
		}

		[Fact]
		public void NoArgumentEndsQuietly()
		{
			Assert.Equal(0, RunHelper());
			// With no alert process running, KillAlert still exits with 0.
			Assert.Equal(0, RunHelper("KillAlert"));
		}
	}
}
