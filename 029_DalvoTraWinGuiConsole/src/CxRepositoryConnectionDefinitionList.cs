using System;
using System.Collections;
using DalvoTra.Utils;
using DalvoTra.WinGuiConsole.Exceptions;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Class for the list of connection definitions.
	/// </summary>
	public class CxRepositoryConnectionDefinitionList
	{
		/// <summary>
		/// Static state is shared by the whole process; the startup default is applied on the first
		/// load only, not after Cancel and reload.
		/// </summary>
		private static bool m_IsFirstLoad = true;
        private const string CONNECTIONS_COUNT_SECTION_NAME = "ConnectionsCount";
		/// <summary>
		/// Keys are upper-cased connection names, so lookups ignore case; null means not loaded.
		/// </summary>
		private static IDictionary m_List;

		/// <summary>
		/// Hide constructor.
		/// </summary>
		private CxRepositoryConnectionDefinitionList()
		{
		}

        #region << private methods >>
        
		private static bool CheckLoad()
		{
			if(!IsLoaded)
			{
				// Every public accessor calls this first, so the list loads lazily from the ini
				// file. It always returns true.
				Load();
			}

			return true;
		}

		// Gets the connection name of the startup repository.
        private static string GetStartUpAppConnStr()
		{
			string appCode;
			string appConnStr = null;

			// With no startup application code the result stays null, and SetDefault then changes
			// nothing.
			appCode = CxConsoleMainForm.GetStartupApplicationCode();
			
			if(!CxUtils.IsEmpty(appCode))
			{
				appConnStr = CxConsoleMainForm.GetApplicationConnectionName(appCode);
			}

			return appConnStr;
		}

		// Sets the connection to be used befor login.
		private static void SetStartUpAppConnStr()
		{
			SetDefault(GetStartUpAppConnStr());
		}

        #endregion

		#region << Public methods add, remove, find >>

		/// <summary>
		/// Determines if a connection has already been loaded.
		/// </summary>
		/// <param name="name">Name of the connection</param>
		public static bool Contains(string name)
		{
			bool found = false;

			CheckLoad();

			if(name != null)
			{
				// Names are upper-cased to match the stored keys; for example "Prod" and "PROD"
				// are one connection.
				found = m_List.Contains(name.ToUpper());
			}

			return found;
		}
		/// <summary>
		/// Determines if a connection has already been loaded.
		/// </summary>
		/// <param name="connectionDefinition">Definition od the associated connection.</param>
        public static bool Contains(CxRepositoryConnectionDefinition connectionDefinition)
		{
			// A null definition throws here, as it does in the Remove and SetDefault overloads.
			return Contains(connectionDefinition.ConnectionName);
		}

		/// <summary>
		/// Number of connections in the list
		/// </summary>
		private static int GetCount()
		{
			CheckLoad();
			return m_List.Count;
		}

		/// <summary>
		/// Get the definition of the connection. 
		///</summary>
		/// <param name="name">Name of the connection</param>
        public static CxRepositoryConnectionDefinition Get(string name)
		{
            CxRepositoryConnectionDefinition result = null;

			CheckLoad();

			if(name != null)
			{
                result = m_List[name.ToUpper()] as CxRepositoryConnectionDefinition;
			}

			return result;
		}

		/// <summary>
		/// Get the default connection. The connection that is flagged default 
		/// or the first onn the list
		///</summary>
        public static CxRepositoryConnectionDefinition GetDefault()
		{
            CxRepositoryConnectionDefinition connectionDefinition = null;

			CheckLoad();

			// Values come in key order of the SortedList; the last entry marked "YES" wins, and
			// with none marked the first key by name is used.
			if(Count > 0)
			{
				int index = 0;
				foreach(CxRepositoryConnectionDefinition connDef in m_List.Values)
				{
					// Default must be non-null here or ToUpper throws.
					if(connDef.Default.ToUpper() == "YES" || index == 0)
					{
						connectionDefinition = connDef;
					}
					index++;
				}
			}

			return connectionDefinition; 
		}

		/// <summary>
		/// Return collection of the names of the connections
		///</summary>
		public static ICollection GetNames()
		{
			CheckLoad();

			IList names = new ArrayList(m_List.Count);
            foreach(CxRepositoryConnectionDefinition connDef in m_List.Values)
			{
				names.Add(connDef.ConnectionName);
			}

			return names;
		}

		/// <summary>
		/// Add a connection definition to the list.
		/// Key into the definition is the name. 
		///</summary>
        public static void Add(CxRepositoryConnectionDefinition connectionDefinition)
		{
			CheckLoad();
			if(connectionDefinition != null && connectionDefinition.ConnectionName != null)
			{
				if(!Contains(connectionDefinition))
				{
					// The key is upper-cased while the definition keeps its original spelling for
					// display and saving.
					m_List.Add(connectionDefinition.ConnectionName.ToUpper(), connectionDefinition);
				}
				else
				{
					// Duplicates, compared without case, are rejected so each key maps to exactly
					// one definition.
					throw new ExRepositoryConnectionException("Connection name is not  unique.");
				}
			}
			else
			{
				throw new ExRepositoryConnectionException("Connection definition is invalid.");
			}
		}

		/// <summary>
		/// Remove the connection definition from the list.
		///</summary>
		public static void Remove(string name)
		{
			CheckLoad();

			if(name != null && Contains(name))
			{
				m_List.Remove(name.ToUpper());
			}
		}
		/// <summary>
		/// Remove the connection definition from the list.
		///</summary>
		public static void Remove(CxRepositoryConnectionDefinition connectionDefinition)
		{
			Remove(connectionDefinition.ConnectionName);
		}

		/// <summary>
		/// Replace the connection definition in the list.
		///</summary>
        public static void Replace(string connNameToBeReplaced, CxRepositoryConnectionDefinition connToReplace)
		{
			if(connNameToBeReplaced != null && connToReplace != null && connToReplace.ConnectionName != null)
			{
				// An unknown old name is ignored silently, as are null arguments.
				if(Contains(connNameToBeReplaced))
				{
					// Renaming to the same name in another case is allowed; renaming onto another
					// existing connection is refused before anything is removed.
					if(connNameToBeReplaced.ToUpper() == connToReplace.ConnectionName.ToUpper() || !Contains(connToReplace))
					{
						// Remove happens before Add so a same-name replacement does not fail the
						// uniqueness check.
						Remove(connNameToBeReplaced);
						Add(connToReplace);
					}
					else
					{
						throw new ExRepositoryConnectionException("Connection name is not unique.");
					}
				}
			}
		}

		/// <summary>
		/// Set a connection definition to be the default. Defaults all others to not default
		///</summary>
		public static void SetDefault(string name)
		{
			CheckLoad();

			// An unknown or empty name leaves all flags untouched, so the previous default
			// survives.
			if(!CxUtils.IsEmpty(name) && Count > 0 && Contains(name))
			{
				foreach(CxRepositoryConnectionDefinition definition in m_List.Values)
				{
					if(definition != null)
					{
						// Exactly one definition ends up "Yes"; all others are set to "No".
						if(definition.ConnectionName.ToUpper() == name.ToUpper())
						{
							definition.Default = "Yes";
						}
						else
						{
							definition.Default = "No"; 
						}
					}
				}
			}
		}

        public static void SetDefault(CxRepositoryConnectionDefinition connectionDefinition)
		{
			SetDefault(connectionDefinition.ConnectionName);
		}
        #endregion

        #region << public methods load, save, cancel >>

        /// <summary>
		/// Load the list of connections
		/// </summary>
		public static void Load()
		{
			if(!IsLoaded)
			{
				// A missing count entry reads as zero, giving an empty but loaded list.
				int count = CxIniFile.GetPrivateProfileInt(CONNECTIONS_COUNT_SECTION_NAME, CONNECTIONS_COUNT_SECTION_NAME, 0, CxIniFile.GetAppIniFileName());

				m_List = new SortedList();
				for(int i = 0; i < count; i++)
				{
                    // Each definition reads its own section "Connection0", "Connection1" and so on
                    // up to count minus one.
                    CxRepositoryConnectionDefinition connectionDefinition = new CxRepositoryConnectionDefinition("Connection" + i.ToString());
					
					// Sections with no name and duplicate names are dropped, so the loaded count
					// can be smaller than the stored count.
					if(!CxUtils.IsEmpty(connectionDefinition.ConnectionName))
					{
						try
						{
							Add(connectionDefinition);
						}
						catch(ExRepositoryConnectionException)
						{
							// do not add
						}
					}
				}

				// The flag is static, so after Cancel a reload keeps flags from the file instead
				// of forcing the startup default again.
				if(m_IsFirstLoad)
				{
					// Defaultcconection to the one with the startup app 
					SetStartUpAppConnStr();

					m_IsFirstLoad = false; 
				}
			}
		}
		/// <summary>
		/// Clear list of connection ifnformation in the ini file.
		/// </summary>
		private static void ClearIniFile()
		{
			// The old count is read before being reset so every stale section is deleted,
			// including ones beyond the new count.
			int count = CxIniFile.GetPrivateProfileInt(CONNECTIONS_COUNT_SECTION_NAME, CONNECTIONS_COUNT_SECTION_NAME, 0, CxIniFile.GetAppIniFileName());
			for(int i = 0; i < count; i++)
			{
				CxIniFile.DeletePrivateProfileSection("Connection" + i.ToString(), CxIniFile.GetAppIniFileName());
			}

			CxIniFile.WritePrivateProfileInt(CONNECTIONS_COUNT_SECTION_NAME, CONNECTIONS_COUNT_SECTION_NAME, 0, CxIniFile.GetAppIniFileName());
		}

		/// <summary>
		/// Save the list of connections.
		/// </summary>
		public static void Save()
		{
			CheckLoad();
			
			// Clearing first avoids leftover sections when the list shrank; for example 5 saved
			// then 3 kept leaves no Connection3 or Connection4.
			ClearIniFile();

			// Save connection names:
			int index = 0;
            foreach (CxRepositoryConnectionDefinition connDef in m_List.Values)
			{
				// Sections are renumbered from zero in sorted order, so indices in the file do not
				// keep earlier positions.
				connDef.WriteIni("Connection" + index.ToString());
				index++;
			}

			// Write the indext:
			CxIniFile.WritePrivateProfileInt(CONNECTIONS_COUNT_SECTION_NAME, CONNECTIONS_COUNT_SECTION_NAME, Count, CxIniFile.GetAppIniFileName());
		}

		/// <summary>
		/// Cancel the list
		/// </summary>
		public static void Cancel()
		{
			if(IsLoaded)
			{
				// Dropping the list discards unsaved edits; the next access reloads from the ini
				// file.
				m_List = null;
			}
		}

		#endregion

		#region << Properties >>

		public static bool IsLoaded
		{
			get
			{
				return !(m_List == null);
			}
			set
			{
				// Setting false never unloads; only Cancel does.
				if(value && !IsLoaded)
				{
					Load();
				}
			}
		}

        public static int Count
        {
            get
            {
                return CxRepositoryConnectionDefinitionList.GetCount();
            }
        }

        public static CxRepositoryConnectionDefinition Default
        {
            get
            {
                return CxRepositoryConnectionDefinitionList.GetDefault();
            }
            set
            {
                CxRepositoryConnectionDefinitionList.SetDefault(value);
            }
        }
        #endregion
	}
}
