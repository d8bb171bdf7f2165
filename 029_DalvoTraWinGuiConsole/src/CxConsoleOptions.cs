using System;

using DalvoTra.Utils;
using DalvoTra.Repository;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Console options: the main form's options object (class GSConsoleOptions), which the
	/// options dialog edits and the settings storage keeps.
	/// </summary>
	public class CxConsoleOptions
	{
		public CxConsoleOptions()
		{
		}

		/// <summary>
		/// Options object of the running console, or null before the main form exists.
		/// </summary>
		public static CxRepositoryObject OptionsObject
		{
			get { return CxConsoleMainForm.Instance != null ? CxConsoleMainForm.Instance.OptionsObject : null; }
		}

		/// <summary>
		/// Value of a bool option of the running console; the default when there is no options
		/// object or the option has no value.
		/// </summary>
		public static bool GetInstanceBoolOption(string name, bool defaultValue)
		{
			CxRepositoryObject options = OptionsObject;
			return options != null ? CxUtils.ParseBool(options.GetPropertyValue(name), defaultValue) : defaultValue;
		}
	}
}
