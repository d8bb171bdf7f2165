/*
 * Gathers the console helpers into one static class: a kernel32 P/Invoke for console control
 * handlers, a formatter for the program banner, cursor and window helpers passed through to
 * CxStdUtils, a hot-key reader, and plain Console writes.
 */
using System;
using System.Runtime.InteropServices;

using DalvoTra.Utils;
using DalvoTra.NativeUtils;

namespace DalvoTra.DataGenerator.DGC
{
	public class CxConsoleUtils
	{
		/// <summary>
		/// Native kernel32 call that adds or removes a handler of delegate type CntrlHandler.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern bool SetConsoleCtrlHandler(CntrlHandler hndl, bool add);

		/// <summary>
		/// Fills resource message CONSOLE_005 with the program, version and author placeholders.
		/// </summary>
		public static string ProgramInfo(string program, string version, string author) 
		{
			return 
				ExResourceMsg.CreateMessage(
					"CONSOLE_005",
					"PROGRAM", program,
					"VERSION", version, 
					"AUTHOR", author).Message;
		}

		public static Position GetStdOutPos()
		{
			return CxStdUtils.GetStdOutPos();
		}

		public static void SetStdOutPos(Position pos)
		{
			CxStdUtils.SetStdOutPos(pos);
		}

		public static Position GetStdErrPos()
		{
			return CxStdUtils.GetStdErrPos();
		}

		public static void SetStdErrPos(Position pos)
		{
			CxStdUtils.SetStdErrPos(pos);
		}

		public static Position GetWindowSize() 
		{
			return CxStdUtils.GetWindowSize();
		}

		public static void SetWindowSize(Position size) 
		{
			CxStdUtils.SetWindowSize( size);
		}

		/// <summary>
		/// Passes the accepted key characters and their count through to CxStdUtils.
		/// </summary>
		public static char ReadHotKey(string symbols, int len) 
		{
			return CxStdUtils.ReadHotKey(symbols, len);
		}

		public static void ConsoleWrite(string str) 
		{
			Console.Write(str);
		}
		
		public static void ConsoleWriteLine(string str) 
		{
			Console.WriteLine(str);
		}
	}	
}
