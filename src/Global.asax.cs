using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Diagnostics;
using Microsoft.Win32;

namespace rscwa2
{
	/// <summary>
	/// Summary description for Global.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		// some config parameters
		public static bool   bLog          = false;
		public static string strHost       = null;
	
		// IIS thread counter
		public static int nThread = 0;
		public static Action[] acts = new Action[100];

		// Event log object
		public static EventLog logGui;
		public static EventLog logLog;

		// Registry key to access our parameters
		private static string strRegKey    = @"SOFTWARE\Blueprint\RSC";

		/***************************************************************************
		* ROUTINE	     : Global::Global
		***************************************************************************/
		public Global() {
			InitializeComponent();
		}

		/***************************************************************************
		* ROUTINE	     : Global::Application_Start
		***************************************************************************/
		protected void Application_Start(object sender, System.EventArgs e) {

			bLog = false;
			
			try {
				// Ulogging fr rscWA?
				Object o = GetRegistry("Log");
				// A missing Log value leaves logging off; a value that is not an int throws and
				// also leaves it off.
				if (o != null)
					if ((int)o != 0)
						bLog = true;
			}
			catch (Exception e1) {
				Action.TOLOG("\t WA GetLog: e1="+e1);
			}

			// First get our host name
			try {
				// If the machine name can't be read, "." stands in as the host.
				strHost = System.Environment.MachineName;
			}
			catch {
				// not AN error
				strHost = ".";
			}
		}

		/***************************************************************************
		* ROUTINE	     : Global::Session_Start
		***************************************************************************/
		protected void Session_Start(object sender, System.EventArgs e) {
			// Slots are reused in a cycle: the counter runs 1 to 99 and then wraps to 1, so slot 0
			// is never filled and the 100th session overwrites the object of the 1st. Concurrent
			// session starts take their slots one at a time under the lock.
			lock (acts) {
				if (++nThread > 99)
					nThread = 1;
				acts[nThread] = new Action();
			}
		}

		/***************************************************************************
		* ROUTINE	     : Global::Application_BeginRequest
		***************************************************************************/
		protected void Application_BeginRequest(Object sender, System.EventArgs e) {
		}

		/***************************************************************************
		* ROUTINE	     : Global::Application_EndRequest
		***************************************************************************/
		protected void Application_EndRequest(Object sender, System.EventArgs e) {
		}

		/***************************************************************************
		* ROUTINE	     : Global::Application_AuthenticateRequest
		***************************************************************************/
		protected void Application_AuthenticateRequest(Object sender, System.EventArgs e)
		{
		}

		/***************************************************************************
		* ROUTINE	     : Global::Application_Error
		***************************************************************************/
		protected void Application_Error(Object sender, System.EventArgs e)
		{ 
		}

		/***************************************************************************
		* ROUTINE	     : Global::Session_End
		***************************************************************************/
		protected void Session_End(Object sender, System.EventArgs e) {
		}

		/***************************************************************************
		* ROUTINE	     : Global::Application_End
		***************************************************************************/
		protected void Application_End(Object sender, System.EventArgs e) {
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Both event logs are set up in the constructor, so they exist before Application_Start
		/// runs.
		/// </summary>
		private void InitializeComponent() {    
			logGui = new System.Diagnostics.EventLog();
			logLog = new System.Diagnostics.EventLog();
			((System.ComponentModel.ISupportInitialize)(logGui)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(logLog)).BeginInit();
			// 
			// logGui
			// 
			logGui.Log = "rscGui";
			logGui.Source = "rscGuiSource";
			// 
			// logLog
			// 
			logLog.Log = "rscLog";
			logLog.Source = "rscLogSource";
			((System.ComponentModel.ISupportInitialize)(logGui)).EndInit();
			((System.ComponentModel.ISupportInitialize)(logLog)).EndInit();

		}
		#endregion

		/******************************************************************
		* ROUTINE: Global::GetRegistry
		******************************************************************/
		public static Object GetRegistry(string name) {
			
			Object objValue = null;
			RegistryKey rk = Registry.LocalMachine;
			RegistryKey kd = null;
			try {
				rk = rk.OpenSubKey (strRegKey);
				// "Data" is special: it returns a subkey's values as name/value pairs instead of a
				// single value.
				if (name.Equals("Data")) {
					kd = rk.OpenSubKey (name);
					string[] vals = kd.GetValueNames();
					// Names and values are packed alternately into one flat array, so a key with 3
					// values gives a 6-element array: name0, value0, name1, value1, name2, value2.
					string[] nv   = new string[vals.Length*2];
					for(int i = 0; i < vals.Length; ++i) {
						nv[i*2]   = vals[i];
						// The cast assumes each value under the Data subkey is a string; any other
						// type throws and the caller gets null.
						nv[i*2+1] = (string)kd.GetValue(vals[i]);
					}
					objValue = nv;
				}
				else {
					objValue = rk.GetValue (name);
				}
			}
			catch (Exception e1) {
				// A missing key or value, or a failed cast, ends here and returns null, so callers
				// must test for null.
				Action.TOLOG("\t WA GetRegistry: e1="+e1);
			}
			finally {
				// Both keys are closed on every path, so no call leaves a registry handle open.
				if (kd != null)
					kd.Close();
				if (rk != null)
					rk.Close();
			}
			return objValue;
		}

	}
}
