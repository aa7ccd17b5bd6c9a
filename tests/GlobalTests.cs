/*
 * Tests Global's registry reader, the log switch behind Action.TOLOG, and the Application_Start
 * and Session_Start handlers against Mono's file-backed registry and event log. The static
 * constructor points both at a fresh temp directory, and each test instance deletes and recreates
 * the RSC key so values never carry over between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace rscwa2.Tests
{
	public class GlobalTests
	{
		/// <summary>
		/// Runs before any instance touches Registry, so the Mono variables are set before first
		/// use.
		/// </summary>
		static GlobalTests() {
			string dir = Path.Combine(Path.GetTempPath(), "rscwa2-" + Guid.NewGuid());
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(dir, "registry"));
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(dir, "eventlog"));
		}

		private readonly Global global = new Global();
		private readonly RegistryKey rsc;

		public GlobalTests() {
			// The false argument avoids an exception when the key does not exist yet.
			Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Blueprint\RSC", false);
			rsc = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Blueprint\RSC");
		}

		/// <summary>
		/// Handlers are non-public instance methods, invoked with a null sender and
		/// EventArgs.Empty.
		/// </summary>
		private void Call(string handler) {
			typeof(Global).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(global, new object[] { null, EventArgs.Empty });
		}

		[Fact]
		public void GetRegistryReturnsValuesAndDataPairs() {
			rsc.SetValue("Name", "rsc1");
			RegistryKey data = rsc.CreateSubKey("Data");
			data.SetValue("a", "1");
			data.SetValue("b", "2");

			Assert.Equal("rsc1", Global.GetRegistry("Name"));
			// A subkey comes back as a flat array alternating name and value, with no assumed
			// order, hence sorting the pairs.
			string[] nv = (string[])Global.GetRegistry("Data");
			Assert.Equal(4, nv.Length);
			var pairs = Enumerable.Range(0, 2).Select(i => nv[i*2] + "=" + nv[i*2+1]).OrderBy(p => p);
			Assert.Equal(new[] { "a=1", "b=2" }, pairs);

			Assert.Null(Global.GetRegistry("Missing"));
			rsc.DeleteSubKey("Data");
			Assert.Null(Global.GetRegistry("Data"));
		}

		[Fact]
		public void ToLogWritesOnlyWhenLogIsOn() {
			Global.bLog = true;
			Action.TOLOG("on entry");
			// Taking the count after the first write lets the unchanged count show the off branch
			// wrote nothing.
			int count = Global.logLog.Entries.Count;
			Assert.Equal("on entry", Global.logLog.Entries[count-1].Message);

			Global.bLog = false;
			Action.TOLOG("off entry");
			Assert.Equal(count, Global.logLog.Entries.Count);
		}

		[Theory]
		[InlineData(1, true)]
		[InlineData(0, false)]
		[InlineData(null, false)]
		[InlineData("1", false)]
		public void ApplicationStartReadsLogAndHost(object log, bool on) {
			if (log != null)
				rsc.SetValue("Log", log);
			// Starting from the opposite value proves the handler set bLog.
			Global.bLog = !on;
			Call("Application_Start");
			Assert.Equal(on, Global.bLog);
			Assert.Equal(Environment.MachineName, Global.strHost);
		}

		[Fact]
		public void SessionStartFillsNextSlotAndWraps() {
			Global.nThread = 5;
			Call("Session_Start");
			Assert.Equal(6, Global.nThread);
			Assert.IsType<Action>(Global.acts[6]);

			Global.nThread = 99;
			// Clearing slot 1 first shows that the wrap from 99 stored a new Action there.
			Global.acts[1] = null;
			Call("Session_Start");
			Assert.Equal(1, Global.nThread);
			Assert.NotNull(Global.acts[1]);
		}
	}
}
