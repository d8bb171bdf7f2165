/*
 * Parses the console's arguments into typed settings that the entry point reads through read-only
 * properties. The constructor joins the arguments into one line and cuts it into tokens with the
 * regular expressions below. It rejects any text between tokens, pairs each switch with the value
 * that follows it, and splits each value into a jagged array of list elements and dotted parts.
 * That jagged array is kept in a shared table. The protected Get* steps then read that table in a
 * fixed order to fill the fields, so a field read later can depend on one filled earlier.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Reflection;
using System.IO;

using DalvoTra.DataGenerator.Engine;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.DGC
{
	public class CxCmndLine { 
	
		/// <summary>
		/// A switch is whitespace, a dash and one word character, so a switch needs whitespace in
		/// front of it.
		/// </summary>
		private const string EXPRESSION_SWITCH = @"(\s-\w)";

		/// <summary>
		/// An unquoted value allows letters, digits, underscore and colon, so "host:8080" stays one
		/// token, but a dot, slash or space ends it.
		/// </summary>
		private const string EXPRESSION_VALUE = @"((\w|\d|:)+)";

		/// <summary>
		/// A quoted value is one or more non-quote characters between single quotes, which is how
		/// spaces and dots get into a value.
		/// </summary>
		private const string EXPRESSION_QUOTED_VALUE = @"('([^']+)')";

		private const string EXPRESSION_ANY_VALUE = @"(" + EXPRESSION_VALUE + @"|" + EXPRESSION_QUOTED_VALUE + @")";

		/// <summary>
		/// A path is two values joined by a dot, as in "Batch.Run".
		/// </summary>
		private const string EXPRESSION_PATH_VALUE = @"(" + EXPRESSION_ANY_VALUE + @"\." + EXPRESSION_ANY_VALUE + @")";

		/// <summary>
		/// A compound value is a parenthesized, comma-separated list of paths or values, such as
		/// "(B1,B2.R1)".
		/// </summary>
		private const string EXPRESSION_COMPOND_VALUE = @"(\((((" + EXPRESSION_ANY_VALUE + @"\." + EXPRESSION_ANY_VALUE + @")|" + EXPRESSION_ANY_VALUE + @"|,)+)\))";

		private const string EXPRESSION_SWITCH_VALUE = @"("+ EXPRESSION_QUOTED_VALUE +@"|" + EXPRESSION_VALUE + @"|" + EXPRESSION_COMPOND_VALUE + @")";

		/// <summary>
		/// One match is one token, either a switch or a single value, and only whitespace may lie
		/// between matches.
		/// </summary>
		private const string EXPRESSION_CMD_LINE = @"(" + EXPRESSION_SWITCH + @"|" + EXPRESSION_SWITCH_VALUE + @")";
		
		/// <summary>
		/// Maps each lower-case switch character to its string[][] value, or to null for a flag. It
		/// is filled once in the constructor and read by the Get* steps.
		/// </summary>
		private Hashtable	m_ParsedSwitches = null;

		private NxRepositoryType m_RepositoryType;

		protected string m_ProjectName = null;			// the project name

		protected string m_Server	= null;				// DB data source
		protected string m_User		= null;				// DB user name
		protected string m_Password = null;				// DB user password
		protected string m_Catalog	= null;				// DB catalog

		protected NxSessionOption	m_Options;						// session modes
		protected ArrayList			m_Batches;						// batch names
		protected ArrayList			m_Runs;							// runs path

		protected NxConsoleCommand m_Command;			// console command
		protected bool				m_WaitForUserInput;		// wait for user's input before distributed generation

		protected string			m_LogFile;				// log file name

		protected string			m_ModuleName;			// module name

		protected bool				m_NeedHelp;				// help mode indicator
		
		protected string			m_RemoteServer;			// remote server
		protected int				m_RemotePort;			// remote



		/// <summary>
		/// Lists the accepted switch letters that CheckSwitch tests against. The property is
		/// virtual, so a subclass can change the set.
		/// </summary>
		protected virtual char[] Switches
		{
			get { return new char[] {'t', 's', 'u', 'p', 'c', 'e', 'f', 'l', 'o', 'd', 'w', 'r', 'h'}  ; }
		}


		protected Hashtable ParsedSwitches
		{
			get { return m_ParsedSwitches; }
		}

		
		/// <summary>
		/// Walks the matches in order and returns the first non-blank text found before a match or
		/// between two matches, or null. For " -t Proj/x" it returns "/".
		/// </summary>
		private static string CheckLineConsistency(MatchCollection switchValues, string line) 
		{
			int pos=0;
			string tmp;
			foreach (Match match in switchValues) 
			{
				if (match.Index>pos) 
				{
					tmp = line.Substring(pos, match.Index-pos);
					tmp = tmp.Trim();
					if (tmp.Length>0) 
						return tmp;
				}
				pos = match.Index + match.Length;
			}
			return null;
		}


		/// <summary>
		/// Searches the accepted letters one by one and throws CONSOLE_003 for a letter that is not
		/// listed.
		/// </summary>
		private void CheckSwitch(char sw)
		{
			int i;
			for (i=0; i!=Switches.Length; i++) 
			{
				if (Switches[i]==sw) return;	// OK
			}

			throw new ExIncorrectCmndLine(
				ExResourceMsg.CreateMessage(
					"CONSOLE_003",
					"SWITCH", sw.ToString()).Message
				);
		}

		/// <summary>
		/// Indicator of the is current regular expression match is a switch
		/// </summary>
		private bool IsSwitch(Match match) 
		{
			// see EXPRESSION_SWITCH_VALUE and EXPRESSION_SWITCH
			// group[1] = switch

			if (match.Groups.Count<2) return false;
			// Group 1 wraps the whole token. A switch token is therefore exactly three characters
			// starting with " -", while value tokens never start with whitespace.
			string tmp = match.Groups[1].Value;
			if (tmp.Length!=3) return false;
			if (tmp.Substring(0, 2)!=" -") return false;
			return true;
		}

		private char GetSwitchSymbol(Match match) 
		{
			// " -T" becomes "T" and then 't', so switch letters are case-insensitive while values
			// are compared exactly.
			string tmp = match.Groups[1].Value.Remove(0, 2);		// remove " -"
			tmp = tmp.ToLower();									// to lower
			return tmp[0];											// return switch name
		}


		/// <summary>
		/// Strips one pair of surrounding single quotes, so "'My Proj'" gives "My Proj". An
		/// unquoted value is returned unchanged.
		/// </summary>
		private string GetSimpleValue(Match match) 
		{
			if (match.Length==0) return "";
 
			if (match.Value[0]=='\'' && 
				match.Value[match.Length-1]=='\'') 
			{
				return match.Value.Substring(1, match.Length-2);
			} 
			else 
				return match.Value;
		}

		/// <summary>
		/// Splits one list element into parts, because the dot matches neither value form. "B2.R1"
		/// gives {"B2","R1"} and "'a b'" gives {"a b"}.
		/// </summary>
		private string[] GetComplexValue(Match match) 
		{
			string line = match.Value;
			Regex re = new Regex(EXPRESSION_ANY_VALUE);
			MatchCollection cmdLineComponds = re.Matches(line);

			ArrayList res = new ArrayList();
			foreach (Match m in cmdLineComponds) 
			{
				res.Add(GetSimpleValue(m));
			}
			
			return (string [])res.ToArray(typeof(string));
		}

		/// <summary>
		/// Produces one row per list element. "(B1,B2.R1)" gives {{"B1"},{"B2","R1"}}, and a plain
		/// "Proj" gives {{"Proj"}}.
		/// </summary>
		private string [][] GetValues(Match match) 
		{
			Match [] cmdLineComponds = GetCompondMatches(match);

			string [][] res = new string [cmdLineComponds.Length][];
			int i;

			for (i=0; i!=cmdLineComponds.Length; i++) 
			{
				res[i] = GetComplexValue(cmdLineComponds[i]);
			}
			return res;
		}

		/// <summary>
		/// The path form is tried first, so "B2.R1" stays one element instead of two. Parentheses
		/// are skipped by the search, and commas are matched only to be dropped.
		/// </summary>
		private Match [] GetCompondMatches(Match match) 
		{
			string line = match.Value;
			Regex re = new Regex(EXPRESSION_PATH_VALUE +"|"+ EXPRESSION_ANY_VALUE +"|" + ",");
			MatchCollection cmdLineComponds = re.Matches(line);

			ArrayList res = new ArrayList();
			foreach (Match m in cmdLineComponds) 
			{
				if (m.Value==",") continue;
				res.Add(m);
			}
			
			return (Match [])res.ToArray(typeof(Match));
		}

		/// <summary>
		/// Each switch takes the next token as its value when that token is not a switch. A value
		/// with no switch before it, such as a leading value or two values in a row, throws
		/// CONSOLE_001. A repeated switch replaces its earlier entry.
		/// </summary>
		private Hashtable GetSwitches( MatchCollection cmdLineComponds ) 
		{	
 
			//
			// Read 
			//
			int i;
			char switchSymbol;
			Hashtable res = new Hashtable();
			for (i=0; i != cmdLineComponds.Count; i++) 
			{
				Match curMatch = cmdLineComponds[i];
				if ( ! IsSwitch(curMatch)) 
				{
					throw new Exception(
						ExResourceMsg.CreateMessage(
							"CONSOLE_001",
							"VALUE", curMatch.Value).Message 
						);
				}

				switchSymbol = GetSwitchSymbol(curMatch);
				CheckSwitch(switchSymbol);
				res[switchSymbol] = null;
				
				if (i+1 != cmdLineComponds.Count && 
					! IsSwitch(cmdLineComponds[i+1])) 
				{
					i++; curMatch = cmdLineComponds[i];
					res[switchSymbol] = curMatch;
				}

			}

			return res;
		}

		private Hashtable GetParsedSwitches( Hashtable switches ) 
		{
			Hashtable res = new Hashtable();
			foreach (char switchSymb in switches.Keys) 
			{
				Match val = (Match)switches[switchSymb];
				// Every switch except -d and -h needs a value; -d is a flag and always maps to null.
				if (val==null && switchSymb != 'd' && switchSymb != 'h') 
				{
					throw new Exception(
						ExResourceMsg.CreateMessage(
							"CONSOLE_002",
							"VALUE", switchSymb.ToString()).Message);
				}
				// A value following -d is discarded. A value given to -h is still parsed.
				if (switchSymb == 'd' || val == null) 
				{
					res[switchSymb] = null;
				} 
				else 
				{
					string[][] complexVal = GetValues(val);
					res[switchSymb] = complexVal;
				}
			}
			return res;
		}

		private bool IsSimpleSwitchValue(string [][] val) 
		{
			return val.Length ==1 && val[0].Length == 1;
		}


		/// <summary>
		/// Returns null when the switch is absent and "" when it is present with no value, which
		/// only -d or -h can be. Otherwise it returns the single part, and a list or path such as
		/// "(A,B)" or "A.B" throws the given text.
		/// </summary>
		private string GetSimpleValue(char switchSymbol, string notSimpleErrorText) 
		{
			if (! ParsedSwitches.Contains(switchSymbol)) 
			{
				return null;
			}
			string [][] val = (string [][])ParsedSwitches[switchSymbol];
			if ( val == null) return "";
			if ( ! IsSimpleSwitchValue( val)) 
			{
				throw new ExIncorrectCmndLine(notSimpleErrorText);
			}
			return val[0][0];
		}

		// Public interface
		#region Public Interface

		public string ModuleName 
		{
			get { return m_ModuleName; }
			set { m_ModuleName = value; }
		}

		public NxRepositoryType RepositoryType 
		{
			get
			{
				return m_RepositoryType;
			}
		}

		public string ProjectName 
		{
			get 
			{
				return m_ProjectName;
			}
		}

		public string Server 
		{
			get 
			{
				return m_Server;
			}
		}

        public string User 
		{
			get 
			{
				return m_User;
			}
		}

		public string Password
		{
			get 
			{
				return m_Password;
			}
		}

		public string Catalog 
		{
			get 
			{
				return m_Catalog;
			}
		}

		public NxSessionOption Options 
		{
			get 
			{
				return m_Options;
			}
		}

		public ICollection Batches 
		{
			get 
			{
				return m_Batches;
			}
		}

		public ICollection Runs 
		{
			get 
			{
				return m_Runs;
			}
		}

		public string LogFile 
		{
			get 
			{
				return m_LogFile;
			}
		}

		public bool NeedHelp 
		{
			get 
			{
				return m_NeedHelp;
			}
		}

		public NxConsoleCommand Command 
		{
			get 
			{
				return m_Command;
			}
		}

		public bool WaitForUserInput 
		{
			get 
			{
				return m_WaitForUserInput;
			}
		}

		public string RemoteServer 
		{
			get 
			{
				return m_RemoteServer;
			}
		}

		public int RemotePort 
		{
			get 
			{
				return m_RemotePort;
			}
		}
		
		/// <summary>
		/// Reads the embedded resource "DGC.ConsoleHelp.txt" from the assembly of the runtime type
		/// and turns each byte into one char.
		/// </summary>
		public string Help
		{
			get
			{
				Assembly myAssembly = Assembly.GetAssembly(GetType());
				Stream myStream = myAssembly.GetManifestResourceStream("DGC.ConsoleHelp.txt");
                				
				byte[] buffer = new Byte[myStream.Length];
				myStream.Read(buffer, 0, (int)myStream.Length);
				Char[] readBuffer = new Char[myStream.Length];
				for (int i=0; i!=buffer.Length; i++)
				{
					readBuffer[i] = (char)buffer[i];
				}

				return new String(readBuffer);
			}
		}
		#endregion 


		/// <summary>
		///	Constructor 
		///		reads command line and stores all parameters 
		/// </summary>
		public CxCmndLine(string [] args)
		{
			//
			// Create command line
			//
			string line = "";
			int i;
			// A space is put before every argument so each switch has the whitespace that
			// EXPRESSION_SWITCH needs. For example, {"-t","'My","Proj'"} becomes " -t 'My Proj'",
			// which rejoins a quoted name that the shell split.
			for (i=0; i!=args.Length; i++) 
			{
				line += " " + args[i];
			}

			//
			// Analize command line
			//		
			Regex re = new Regex(EXPRESSION_CMD_LINE);
			MatchCollection cmdLineComponds = re.Matches(line);

			string tmpSwitchVal = CheckLineConsistency( cmdLineComponds, line);
			if (tmpSwitchVal != null) 
			{
				throw new ExIncorrectCmndLine(
					ExResourceMsg.CreateMessage(
						"CONSOLE_004",
						"ARGUMENT", tmpSwitchVal).Message
					);
			}

			//
			//	read switches 
			//
			Hashtable switches = GetSwitches(cmdLineComponds);

			//
			//	read values 
			m_ParsedSwitches = GetParsedSwitches(switches);

			// Help is shown when there are no switches at all or when -h is given. In that case
			// the remaining fields are not filled and Batches and Runs stay null.
			m_NeedHelp = (switches.Count == 0) || (switches.Contains('h'));	// '-h'
			if (m_NeedHelp) return;

			// The lists are created here because GetBatchesAndRuns only adds to them.
			m_Batches = new ArrayList();
			m_Runs = new ArrayList();

			
			// The repository type must be read before GetConnection, which tests for Access.
			GetRepositoryType();
			GetProject();
			GetConnection(); 
			GetBatchesAndRuns();
			GetSessionOptions();
			GetConsoleOptions();
			GetConsoleCommand(); 
			GetWaitForUserInput();
			GetRemoteServer();
		}

		protected void GetProject()
		{
			// -t is required.
			m_ProjectName = GetSimpleValue('t', "Incorrect project name format.");
			if (m_ProjectName == null) 
			{
				throw new ExIncorrectCmndLine("Project name is not specified");
			}
		}

		protected void GetConnection() 
		{
			// An Access repository requires -s. Other repository types default the data source to
			// ".".
			m_Server = GetSimpleValue('s', "Incorrect data source format.");
			if ( m_Server == null && m_RepositoryType == NxRepositoryType.Access)
			{
				throw new ExIncorrectCmndLine("Data source must be specified for Access repository");
			}

			if (m_Server == null) m_Server = ".";
			
			// -u is required, while -p and -c default to empty strings.
			m_User = GetSimpleValue('u', "Incorrect user name format.");
			if (m_User == null) 
			{
				throw new ExIncorrectCmndLine("User name is not specified");
			}

			m_Password = GetSimpleValue('p', "Incorrect password format.");
			if (m_Password == null) {
				m_Password = "";
			}

			m_Catalog = GetSimpleValue('c', "Incorrect catalog format.");
			if (m_Catalog == null) {
				m_Catalog = "";
			}
		}
		
		/// <summary>
		/// An element with one part is a batch name. An element with two parts is stored as a
		/// quoted run path, so "B2.R1" becomes "'B2'.'R1'". Without -f both lists stay empty.
		/// </summary>
		protected void GetBatchesAndRuns()
		{
			// -f
			if (! ParsedSwitches.Contains('f')) return;
			string [][] val = (string [][])ParsedSwitches['f'];
			if (val == null || val.Length == 0) 
			{
				throw new ExIncorrectCmndLine("No batch or generator specified by -f switch.");
			}

			int i;
			for (i=0; i != val.Length; i++) 
			{
				if (val[i].Length == 1) 
				{
					m_Batches.Add(val[i][0]);
				} 
				else 
				{
					m_Runs.Add("'" + val[i][0] + "'.'" + val[i][1] + "'");
				}
			}
			return;
		}
		
		protected void GetRepositoryType() 
		{
			// Matching is exact and case-sensitive. A missing -r gives null, which matches none of
			// the names and throws, so -r is effectively required.
			string type = GetSimpleValue('r', "Incorrect repository type format.");
			
			if (type=="ACCESS") 
			{
				m_RepositoryType = NxRepositoryType.Access;
				return;
			}
			
			if (type=="MSSQL2000") 
			{
				m_RepositoryType = NxRepositoryType.MSSql2000;
				return;
			}
				
			if (type=="MSSQL2005") 
			{
				m_RepositoryType = NxRepositoryType.MSSql2005;
				return;
			}
					
			throw new ExIncorrectCmndLine("Incorrect repository type  '" + type + "'");
		}

		/// <summary>
		/// Without -o the options are MultiThread. With -o, each listed name is ORed into the
		/// current value, only the first part of each element is read, and an unknown name throws.
		/// </summary>
		protected void GetSessionOptions() 
		{
			//
			// -o
			//
			if (! ParsedSwitches.Contains('o')) 
			{
				m_Options = NxSessionOption.MultiThread;
			}
			else
			{
				string [][] val = (string [][])ParsedSwitches['o'];
				if (val == null) 
				{
					throw new ExIncorrectCmndLine("Incorrect session options specification.");	
				}
				
				int i;
				for (i = 0; i != val.Length; i++) 
				{
					string symbol = val[i][0];
					if (symbol == "MULTITHREAD") 
					{
						m_Options |= DalvoTra.DataGenerator.Engine.NxSessionOption.MultiThread;
					} 
					else if (symbol == "NOLOGGING") 
					{
						m_Options |= DalvoTra.DataGenerator.Engine.NxSessionOption.NoLogging;
					} 
					else 
					{
						throw new ExIncorrectCmndLine("Incorrect session option name '" + symbol + "'");
					}
				}
			}

			// Always in emulate mode
			m_Options |= DalvoTra.DataGenerator.Engine.NxSessionOption.EmulateMode;
		}
		
		protected void GetConsoleOptions() 
		{
			//
			// -l: log 
			//
			m_LogFile = GetSimpleValue('l', "Incorrect log file name format.");
			if (m_LogFile == "") 
			{
				new ExIncorrectCmndLine("Log file is not specified");
			}
		}

		protected void GetRemoteServer() 
		{
			string srv = GetSimpleValue('e', "Incorrect remote server specification.");
			if (srv == null) 
			{
				m_RemoteServer = null;
				m_RemotePort = -1;
				return;
			}
		
			// The last colon-separated part is the port. "host:8080" gives server "host" and port
			// 8080, and "a:b:80" gives "a:b" and 80. With no colon the port stays 0, and a
			// non-numeric port throws.
			string [] parts = srv.Split(':');
			if (parts.Length >= 2) 
			{
				string port = parts[parts.Length-1];
				m_RemoteServer = srv.Substring(0, srv.Length-port.Length-1);
				try {
					m_RemotePort = int.Parse(port);
				}
				catch (Exception) 
				{
					RaiseIncorrectRemoteServer(srv);
				}
			}
			else 
			{
				m_RemoteServer = srv;
			}

			// Surrounding quotes are stripped, then an empty server name is rejected.
			m_RemoteServer = CleanName(m_RemoteServer);
			if (m_RemoteServer.Length == 0)
			{
				RaiseIncorrectRemoteServer(srv);
			}
		}

		/// <summary>
		/// Without -d, Command keeps its enum default.
		/// </summary>
		protected void GetConsoleCommand() 
		{
			//
			// -d
			//
			if (ParsedSwitches.Contains('d')) 
			{
				m_Command = NxConsoleCommand.DeleteData;
			}
		}

		protected void GetWaitForUserInput() 
		{
			//
			// -w
			//
			m_WaitForUserInput = false;
			if (ParsedSwitches.Contains('w')) 
			{
				string [][] val = (string [][])ParsedSwitches['w'];
				// Only the exact text "Yes" in the first part of the first element turns waiting
				// on.
				m_WaitForUserInput = val[0][0] == "Yes";
			}
		}

		/// <summary>
		/// Trims the name, then removes at most one quote at each end, each end handled separately.
		/// " 'srv' " becomes "srv".
		/// </summary>
		protected static string CleanName(string name) 
		{
			name = name.Trim();

			if (name.Length > 0 && name[0]=='\'') 
			{
				name = name.Substring(1, name.Length-1);
			}
			if (name.Length > 0 && name[name.Length-1]=='\'') 
			{
				name = name.Substring(0, name.Length-1);
			}
			return name;
		}

		private void RaiseIncorrectRemoteServer(string remoteServer) 
		{
			throw new ExIncorrectCmndLine("Execution server and port are incorrectly specified." + remoteServer);
		}
	}
}
