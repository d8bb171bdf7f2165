using System;

namespace DalvoTra.NativeUtils
{
	/// <summary>
	/// Cursor and window positions of the console, and waiting for hot keys.
	/// Standard output and standard error share the one console cursor.
	/// </summary>
	public class CxStdUtils
	{
		public static Position GetStdOutPos()
		{
			return new Position(Console.CursorLeft, Console.CursorTop);
		}

		public static void SetStdOutPos(Position pos)
		{
			Console.SetCursorPosition(pos.X, pos.Y);
		}

		public static Position GetStdErrPos()
		{
			return GetStdOutPos();
		}

		public static void SetStdErrPos(Position pos)
		{
			SetStdOutPos(pos);
		}

		/// <summary>
		/// Width (X) and height (Y) of the console window in characters.
		/// </summary>
		public static Position GetWindowSize()
		{
			return new Position(Console.WindowWidth, Console.WindowHeight);
		}

		public static void SetWindowSize(Position size)
		{
			Console.SetWindowSize(size.X, size.Y);
		}

		/// <summary>
		/// Waits for a key among the first len symbols, ignoring case and the Ctrl key, and
		/// returns that symbol. Other keys are swallowed.
		/// </summary>
		public static char ReadHotKey(string symbols, int len)
		{
			string keys = symbols.Substring(0, len);
			while (true)
			{
				ConsoleKeyInfo info = Console.ReadKey(true);
				// A letter pressed with Ctrl comes as a control character, so letters are taken
				// from the key itself.
				char c = info.Key >= ConsoleKey.A && info.Key <= ConsoleKey.Z ?
					(char)('a' + (info.Key - ConsoleKey.A)) : info.KeyChar;
				int index = keys.ToLower().IndexOf(char.ToLower(c));
				if (index >= 0)
					return keys[index];
			}
		}
	}
}
