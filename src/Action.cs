namespace rscwa2
{
	/// <summary>
	/// Per-session object; also writes the log.
	/// </summary>
	public class Action
	{
		/***************************************************************************
		* ROUTINE	     : Action::TOLOG
		***************************************************************************/
		public static void TOLOG(string str) {
			if (Global.bLog)
				Global.logLog.WriteEntry(str);
		}
	}
}
