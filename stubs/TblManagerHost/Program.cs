// Host stand-in of the agent program (see README, "Replacements and stand-ins"): does the agent's
// part only, calling the mapping tool (017) as its COM client does and printing what comes back.
using System;
using welvitec;

namespace TblManagerHost
{
	public static class Program
	{
		/// <summary>
		/// create &lt;mclName&gt; &lt;mclId&gt; | modify &lt;tblId&gt; &lt;name&gt; | delete &lt;tblId&gt;
		/// </summary>
		[STAThread]
		public static int Main(string[] args)
		{
			TelephoneBroadcastListManager manager = new TelephoneBroadcastListManager();
			if (args.Length == 3 && args[0] == "create")
				Console.WriteLine(Print(manager.createTBL(args[1], args[2])));
			else if (args.Length == 3 && args[0] == "modify")
				Console.WriteLine(Print(manager.modifyTBL(new TelephoneBroadcastList { id = args[1], name = args[2] })));
			else if (args.Length == 2 && args[0] == "delete")
				Console.WriteLine(manager.deleteTBL(args[1]));
			else
			{
				Console.Error.WriteLine("usage: TblManagerHost create <mclName> <mclId> | modify <tblId> <name> | delete <tblId>");
				return 2;
			}
			return 0;
		}

		private static string Print(TelephoneBroadcastList tbl)
		{
			return tbl == null ? "null" : tbl.name + "|" + tbl.id + "|" + tbl.provider;
		}
	}
}
