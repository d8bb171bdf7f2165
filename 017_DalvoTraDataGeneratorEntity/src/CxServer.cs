using System;
using Microsoft.Win32;
using DalvoTra.DataGenerator.Utils;

namespace DalvoTra.DataGenerator.Entity
{
	/// <summary>
	/// DataGenerator server info.
	/// </summary>
	public class CxServer
	{
		private const string REGISTRY_SERVER_PORT = "ServerPort";

		private CxServer()
		{
		}


		/// <summary>
		/// The key includes the engine assembly version, so each version keeps its own port
		/// setting.
		/// </summary>
		private static string GetRegistryKeyPath()
		{
			string companyName = "DalvoTra";
			string productName = "GS DataGenerator Engine";
			string versionName = System.Reflection.Assembly.GetAssembly(typeof(CxDataGeneratorApplication)).GetName().Version.ToString();
			return String.Format("SOFTWARE\\{0}\\{1}\\{2}", companyName, productName, versionName);
		}


		/// <summary>
		/// Gets server port.
		/// </summary>
		/// <returns>Server port.</returns>
		public static int GetPort()
		{
			RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(GetRegistryKeyPath());
			if (registryKey == null)
			{
				// 13000 is the default when the key is missing.
				return 13000;
			}

			// A value that cannot be converted to an integer throws here.
			return Convert.ToInt32(registryKey.GetValue(REGISTRY_SERVER_PORT, 13000));
		}


		/// <summary>
		/// Sets server port.
		/// </summary>
		/// <param name="portValue">Server port value.</param>
		public static void SetPort(int portValue)
		{
			RegistryKey registryKey = Registry.LocalMachine.CreateSubKey(GetRegistryKeyPath());
			if (registryKey == null)
			{
				return;
			}

			// The default is stored by removing the value, so reading it back gives 13000 from the
			// fallback.
			if (portValue == 13000) // default port
			{
				// false: no error is raised when the value is already absent.
				registryKey.DeleteValue(REGISTRY_SERVER_PORT, false);
			}
			else
			{
				registryKey.SetValue(REGISTRY_SERVER_PORT, portValue);
			}
		}


		/// <summary>
		/// Checks <c>portValue</c> on default value.
		/// </summary>
		/// <param name="portValue">Checking value.</param>
		/// <returns><b>True</b> if <c>portValue</c> is default value.</returns>
		public static bool IsDefaultPort(int portValue)
		{
			// 0 also counts as default, although SetPort(0) would write 0 to the registry.
			if (portValue == 0 || portValue == 13000)
			{
				return true;
			}

			return false;
		}
	}
}
