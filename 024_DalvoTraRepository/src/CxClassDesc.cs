/*
 * Holds one class's metadata, filled from a class row and from the repository passed to the
 * constructor. Init must run before the descriptor is used. It copies the scalar columns, then
 * asks the repository for console attributes, property rows and action rows. InitProperties puts
 * four built-in properties in front of the loaded ones and orders everything by Order and input
 * position. It then builds an index-to-name array and a name-to-index table that match the
 * reordered Properties array.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Specialized;

namespace DalvoTra.Repository
{
	public class CxClassDesc
	{
		protected CxRepository m_Repository;

		public string ClassCd;
		public string ApplicationCd;
		public string ClassName;
		public string AssemblyName;
		public string AppFolderName;
		public string Description;
		public string ClassCaption;
		public string ChildClassCd;
		public char ImportBehavior = 'D';

		public string ChildrenSortOrder = "";
		public string DefaultActionCode;
		public bool IsReadOnly;
		public bool IsHidden;
		public bool IsClosed;
		public bool IsHiddenInDisplayPath;
		public string NamePropertyDescription;

		public bool IsLockNode;

		public NameValueCollection Attr;
		public CxPropertyDesc[] Properties;
		public string[] PropertyInxToName;
		public Hashtable PropertyNameToInx;
		/// <summary>
		/// These are positions in the sorted Properties array for the built-in Name, class
		/// description, creation date and modification date entries. InitProperties assigns them.
		/// </summary>
		public int NameInx;
		public int CreationDateInx;
		public int ModificationDateInx;
		public int DescriptionPropertyInx;

		public ArrayList Actions = new ArrayList();

		/// <summary>
		/// The repository is kept so that Init can fetch console attributes, property rows and
		/// action rows for this class.
		/// </summary>
		public CxClassDesc(CxRepository r)
		{
			m_Repository = r;
		}

		/// <summary>
		/// An unknown name gives null, because the Hashtable indexer returns null for a missing
		/// key. A known name gives the descriptor at the same sorted position.
		/// </summary>
		public CxPropertyDesc GetPropertyByName(string name)
		{
			object inx = PropertyNameToInx[name];
			return inx == null ? null : Properties[(int)inx];
		}

		public void Init(DataRow row)
		{
			// см. CxRepository.ReadClassesTable() для списка выбираемых полей
			ClassCd = row["Class_Cd"].ToString();
			ApplicationCd = row["Application_Cd"].ToString();
			ClassName = row["Class_Name"].ToString();
			AssemblyName = row["Class_Assembly"].ToString();
			AppFolderName = row["Application_Folder"].ToString();
			Description = row["Class_Desc"].ToString();
			ClassCaption = row["Class_Caption"].ToString();
			ChildClassCd = row["Child_Class_Cd"].ToString();
			// An empty Import_Behavior value, including DBNull, which converts to "", makes the
			// [0] index throw IndexOutOfRangeException.
			ImportBehavior = row["Import_Behavior"].ToString()[0];
			// Only the exact text "Y" gives true. "y", "N" and DBNull all give false, and the same
			// holds for the other flags below.
			IsReadOnly = row["Is_Read_Only"].ToString() == "Y";
			IsHidden = row["Is_Hidden"].ToString() == "Y";
			IsClosed = row["Is_Closed"].ToString() == "Y";
			IsHiddenInDisplayPath = row["Is_Hidden_In_Display_Path"].ToString() == "Y";
			ChildrenSortOrder = row["Children_Sort_Order"].ToString();
			DefaultActionCode = row["Default_Action_Cd"].ToString();
			NamePropertyDescription = row["Name_Property_Desc"].ToString();
			IsLockNode = row["Is_Lock_Node"].ToString() == "Y";

			Attr = m_Repository.GetClassConsoleAttrList(ClassCd);

			InitProperties(m_Repository.GetPropertyDescRows(ClassCd));
			InitActions(m_Repository.GetClassActionDescRows(ClassCd));
		}

		protected void InitProperties(DataRow[] rows)
		{
			// A null row set leaves Properties and both maps unassigned, including the four
			// built-in entries.
			if (rows == null)
				return;

			// Slots 0 to 3 are reserved for the built-in properties, and the loaded rows go into
			// slots 4 and up.
			Properties = new CxPropertyDesc[rows.Length + 4];
			PropertyInxToName = new string[rows.Length + 4];
			PropertyNameToInx = new Hashtable();

			CxPropertyDesc prop;
			for (int i=0; i!=rows.Length; i++)
			{
				prop = new CxPropertyDesc(m_Repository);
				prop.Init(rows[i]);
				Properties[4 + i] = prop;
			}

			prop = new CxPropertyDesc(m_Repository);
			prop.Name = CxObjectNameProperty.NAME;
			prop.Caption = "Name";
			prop.Order = -3999;
			Properties[0] = prop;

			prop = new CxPropertyDesc(m_Repository);
			prop.Name = "ClassDescription";
			prop.Caption = "ClassDescription";
			prop.Order = -2999;
			Properties[1] = prop;

			prop = new CxPropertyDesc(m_Repository);
			prop.Name = CxObjectCreationDateProperty.NAME;
			prop.Caption = "CreationDate";
			prop.Order = -1999;
			Properties[2] = prop;

			prop = new CxPropertyDesc(m_Repository);
			prop.Name = "ModificationDate";
			prop.Caption = "ModificationDate";
			prop.Order = -999;
			Properties[3] = prop;

			// сортировка свойств по tab_order, property_caption
			SortedList propListSorted = new SortedList();

			// сперва вставляем имя класса - сомнительно, что когда-нибудь придется задать
			// ему tab_order = -10 (т.е., меньше нуля)
			NameInx = 0;
			// если есть свойство Description, то запомним его инкдекс
			DescriptionPropertyInx = 1;
			// запоминаем индекс CreationDate
			CreationDateInx = 2;
			// запоминаем индекс ModificationDate
			ModificationDateInx = 3;

			// Each sort key is Order*1000 + j, with j counting from 1 in array position. For
			// example, Name gets -3999*1000+1 = -3998999 and ModificationDate gets -998996. A
			// loaded row at slot 4 with Order 0 gets 0*1000+5 = 5. So a loaded property whose
			// Order is -998 or higher sorts after all four built-ins. Keys stay unique while fewer
			// than 1001 entries exist, and SortedList.Add throws on a duplicate key.
			int j = 1;
			foreach (CxPropertyDesc p in Properties)
			{
				propListSorted.Add(p.Order*1000 + j, p.Name);
				j++;
			}

			// SortedList.Values runs in ascending key order, so PropertyInxToName[k] holds the
			// name of the k-th property in display order.
			propListSorted.Values.CopyTo(PropertyInxToName , 0);

			// Hashtable.Add throws ArgumentException if two properties share a name.
			for (j=0; j!=PropertyInxToName.Length; j++)
			{
				PropertyNameToInx.Add(PropertyInxToName[j], j);
			}

			// теперь переупорядочим сами объекты-дескрипторы свойств в соответствии с PropertyNameToInx,
			// т.е., по положению свойств в таблице просмотра
			CxPropertyDesc[] propSorted = new CxPropertyDesc[Properties.Length];
			// Each descriptor is moved to its sorted index so that Properties[k] matches
			// PropertyInxToName[k], which is what GetPropertyByName relies on.
			for (j=0; j!=Properties.Length; j++)
			{
				prop = Properties[j];
				int inx = (int)PropertyNameToInx[prop.Name];
				propSorted[inx] = prop;
			}

			// установим отсортированный массив дескрипторов свойств (в объекте класса)
			Properties = propSorted;
		}

		/// <summary>
		/// A null row set leaves Actions as it is. Otherwise each row becomes an action descriptor
		/// bound to this class's ClassCd.
		/// </summary>
		protected void InitActions(DataRow[] rows)
		{
			if (rows != null)
			{
				CxActionDesc action;
				foreach (DataRow row in rows)
				{
					action = new CxActionDesc(m_Repository);
					action.Init(row, ClassCd);
					Actions.Add(action);
				}
			}
		}


	}
}
