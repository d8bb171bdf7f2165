/*
 * Every public call reads the whole file into a list of lines, finds the section header with
 * FindSection and the key line inside it with FindKey, and for writes edits that list and writes
 * all lines back. Nothing is cached, so each call sees the file as it is on disk, and a missing
 * file reads as empty.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace DalvoTra.Utils
{
	/// <summary>
	/// Reads and writes INI files: [section] lines followed by key=value lines.
	/// Section and key names are compared without regard to case.
	/// </summary>
	public class CxIniFile
	{
		/// <summary>
		/// The application's INI file: the executable's path with the extension .ini.
		/// </summary>
		public static string GetAppIniFileName()
		{
			return Path.ChangeExtension(Application.ExecutablePath, ".ini");
		}

		private static ArrayList ReadLines(string fileName)
		{
			return File.Exists(fileName) ? new ArrayList(File.ReadAllLines(fileName)) : new ArrayList();
		}

		private static bool IsSection(string line)
		{
			line = line.Trim();
			return line.StartsWith("[") && line.EndsWith("]");
		}

		/// <summary>
		/// Index of the section's header line, or -1.
		/// </summary>
		private static int FindSection(ArrayList lines, string section)
		{
			for (int i = 0; i < lines.Count; i++)
			{
				if (String.Compare(((string)lines[i]).Trim(), "[" + section + "]", true) == 0) return i;
			}
			return -1;
		}

		/// <summary>
		/// Index of the key's line inside the section starting at sectionIndex, or -1.
		/// </summary>
		private static int FindKey(ArrayList lines, int sectionIndex, string key)
		{
			// A sectionIndex of -1 stops the loop at once, so a missing section gives -1. The
			// search ends at the next header, and lines without '=' or starting with '=' are
			// skipped.
			for (int i = sectionIndex + 1; sectionIndex >= 0 && i < lines.Count && !IsSection((string)lines[i]); i++)
			{
				string line = (string)lines[i];
				if (line.IndexOf('=') > 0 && String.Compare(line.Substring(0, line.IndexOf('=')).Trim(), key, true) == 0) return i;
			}
			return -1;
		}

		public static string GetPrivateProfileString(string section, string key, string defValue, string fileName)
		{
			ArrayList lines = ReadLines(fileName);
			int i = FindKey(lines, FindSection(lines, section), key);
			if (i < 0) return defValue;
			string line = (string)lines[i];
			// The value is everything after the first '=', trimmed: 'Path = a=b' gives 'a=b'.
			return line.Substring(line.IndexOf('=') + 1).Trim();
		}

		public static int GetPrivateProfileInt(string section, string key, int defValue, string fileName)
		{
			return CxUtils.ParseInt(GetPrivateProfileString(section, key, null, fileName), defValue);
		}

		public static void WritePrivateProfileString(string section, string key, string value, string fileName)
		{
			ArrayList lines = ReadLines(fileName);
			int sectionIndex = FindSection(lines, section);
			if (sectionIndex < 0)
			{
				lines.Add("[" + section + "]");
				sectionIndex = lines.Count - 1;
			}
			int i = FindKey(lines, sectionIndex, key);
			if (i >= 0)
			{
				// The line is rewritten with the key as passed, so its original case and spacing
				// are lost.
				lines[i] = key + "=" + value;
			}
			else
			{
				// A new key goes right after the header, becoming the section's first key.
				lines.Insert(sectionIndex + 1, key + "=" + value);
			}
			File.WriteAllLines(fileName, (string[])lines.ToArray(typeof(string)));
		}

		public static void WritePrivateProfileInt(string section, string key, int value, string fileName)
		{
			WritePrivateProfileString(section, key, value.ToString(), fileName);
		}

		public static void DeletePrivateProfileSection(string section, string fileName)
		{
			ArrayList lines = ReadLines(fileName);
			int sectionIndex = FindSection(lines, section);
			if (sectionIndex >= 0)
			{
				// Removes the header and every following line up to the next header or the end,
				// blank lines included; only the first matching section goes, and the file is left
				// untouched when none matches.
				do
				{
					lines.RemoveAt(sectionIndex);
				}
				while (sectionIndex < lines.Count && !IsSection((string)lines[sectionIndex]));
				File.WriteAllLines(fileName, (string[])lines.ToArray(typeof(string)));
			}
		}
	}
}
