using System;
using System.Collections.Specialized;
using Microsoft.Win32;

namespace DalvoTra.Utils
{
	/// <summary>
	/// Named groups of settings kept under a registry key.
	/// </summary>
	public class CxSettingsStorage : IDisposable
	{
		protected RegistryKey m_Key;

		public CxSettingsStorage(RegistryKey root, string path)
		{
			m_Key = root.CreateSubKey(path);
		}

		/// <summary>
		/// Adds the values stored under the key to the collection.
		/// </summary>
		public void Read(string key, NameValueCollection values)
		{
			using (RegistryKey subKey = m_Key.OpenSubKey(key))
			{
				if (subKey != null)
				{
					foreach (string name in subKey.GetValueNames())
					{
						values[name] = Convert.ToString(subKey.GetValue(name));
					}
				}
			}
		}

		public void Write(string key, NameValueCollection values)
		{
			using (RegistryKey subKey = m_Key.CreateSubKey(key))
			{
				foreach (string name in values.AllKeys)
				{
					subKey.SetValue(name, CxUtils.Nvl(values[name]));
				}
			}
		}

		public static int GetIntValue(NameValueCollection values, string name, int defValue)
		{
			return CxUtils.ParseInt(values[name], defValue);
		}

		public void Dispose()
		{
			m_Key.Close();
		}
	}
}
