/*
 * Represents a flat file as a record set. It keeps delimiter, quoting, padding, alignment and type
 * settings in repository properties and hands them to a CSV or fixed-length writer.
 * Separator-style settings are stored as the display labels from the static tables and turned back
 * into raw characters when read, so the settings properties all go through
 * GetFlatFilePropertyValue and SetFlatFilePropertyValue. Init syncs settings and fields from a
 * CxFlatFileDescription, cleaning demo memory first when the field layout changed.
 * GetFinalConnection drops the cached writer whenever the connection directory changes.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using DalvoTra.Utils;
using DalvoTra.Data;
using DalvoTra.Data.File;
using DalvoTra.Data.DbSchemaDescription;
using DalvoTra.Repository;
using DalvoTra.BaseEntityClasses.Entity;

namespace DalvoTra.DataGenerator.Entity
{
	public class CxFlatFile : CxAbstractNativeRecordSet, IxFlatFile, IxFieldsContainer
	{
		#region Flat File Values
		//--
		protected static String[,] m_FieldDelimiterValues = 
		{
			{"\t", "Tab"}, 
			{"|", "Vertical Bar"}, 
			{";", "Semicolon"}, 
			{",", "Comma"}, 
		};
		//--
		protected static String[,] m_TextQualifiersValues = 
		{
			{"\"", "Double Quote {\"}"}, 
			{"'", "Single Quote {'}"}, 
			{"", "<none>"},
		};

		protected static string[,] m_RowDelimiterValues = 
		{
			{"\r\n", "{CR}{LF}"}, 
			{"\r", "{CR}"}, 
			{"\n", "{LF}"}, 
			{"\t", "Tab"}, 
			{"|", "Vertical Bar"}, 
			{";", "Semicolon"}, 
			{",", "Comma"}, 
		};
		
		protected static string[,] m_ReplaceNullValues = 
		{
			{" ", "Space"}, 
			{"", "<none>"},
		};

		protected static string[,] m_ExtensionValues = 
		{
			{".CSV", ".CSV"}, 
			{".TXT", ".TXT"}, 
			{".DAT", ".DAT"}, 
		};
		#endregion Flat File Values
		//--


		protected static IDictionary m_ReplaceValues = null;
		//--

		private string m_PreviousDirectory;

		#region Constructors
		public CxFlatFile(DalvoTra.Repository.CxRepositoryObjectDesc objDesc) : base(objDesc)
		{			
			// Starting from null means the first GetFinalConnection call treats any non-null
			// directory as a change and drops the writer connection.
			m_PreviousDirectory	= null;
		}
		#endregion Constructors

		public override NxRecordSetType GetRecordSetType()
		{
			return NxRecordSetType.FlatFile;
		}

		public override void CreatePredefinedChildren()
		{
			base.CreatePredefinedChildren();

            // The folder is looked up by class name, so this check stops repeated calls (Init
            // calls this every time) from adding a second folder.
            if (FieldsFolder == null)
			{
				AddStaticChild("DGFlatFileFieldsFolder");
			}

		}

		/// <summary>
		/// Display text, full name and physical storage name all return the physical name, not the
		/// repository Name.
		/// </summary>
		protected override String GetText()
		{
			return PhysicalName;
		}
		
		public override String GetFullName()
		{
			return PhysicalName;
		}

		public override String GetEncodedName()
		{
			return ((CxUtils.Nvl(PhysicalName)).ToUpper());
		}

		public override String GetPhysicalStorageFullName()
		{
			return (PhysicalName);
		}

		/// <summary>
		/// Bubble sort in place by ascending OrdinalPosition, repeating passes until one makes no
		/// swap; equal positions keep their order. Example: positions 3,1,2 become 1,3,2 and then
		/// 1,2,3 in the first pass, and a second pass with no swaps ends the loop. Null or
		/// one-element lists are left alone.
		/// </summary>
		protected void SortFieldByOrdinalNumber(IList fieldsList)
		{
			if ((fieldsList != null) && (fieldsList.Count >= 2))
			{
				bool sortFlag = true;
				while (sortFlag)
				{
					sortFlag = false;
					for (int i = 0; i <= (fieldsList.Count - 2); i++)
					{
						CxFlatFileFieldDescription val_i = (CxFlatFileFieldDescription)fieldsList[i];
						CxFlatFileFieldDescription val_ip1 = (CxFlatFileFieldDescription)fieldsList[i+1];
                        if (val_i.OrdinalPosition > val_ip1.OrdinalPosition)
						{
							fieldsList[i] = val_ip1;
							fieldsList[i+1] = val_i;
							sortFlag = true;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Creates the field through the parameterless AddField, then fills it from the
		/// description; a null from that call is returned as is.
		/// </summary>
		public CxAbstractField AddField(CxFlatFileFieldDescription fieldDescription)
		{
			CxFlatFileField result = ((CxFlatFileField)this.AddField());
			if (result != null)
			{
				result.Init(fieldDescription);
			}
			return result;
		}

		/// <summary>
		/// Properties missing from this map, such as FileType or Alignment, are stored and read
		/// without translation.
		/// </summary>
		protected static IDictionary GetReplaceValues()
		{
			if (m_ReplaceValues == null)
			{
				m_ReplaceValues = new System.Collections.SortedList();
				m_ReplaceValues.Add ("FieldSeparator", m_FieldDelimiterValues);
				m_ReplaceValues.Add ("QuoteCharacter", m_TextQualifiersValues);
				m_ReplaceValues.Add ("RecordSeparator", m_RowDelimiterValues);
				m_ReplaceValues.Add ("NullCharacter", m_ReplaceNullValues);
				m_ReplaceValues.Add ("FlatFileExtension", m_ExtensionValues);
			}
			return m_ReplaceValues;
		}
		//--

		public static String[] GetPropertyInitialValues(String propertyName)
		{
			String[] result = null;
			String[,] info = (String[,]) ReplaceValues[propertyName];
			if (info != null)
			{
				int count = info.GetLength(0);
				result = new String[count];
				for (int i=0; i<count; i++)
				{
					result[i] = info[i, 1];
				}
			}
			return result;
		}
		//--

		public static string GetPropertyValueReplacer(string propertyName, string propertyValue)
		{
			// Maps a raw value to its label: "\t" for FieldSeparator gives "Tab". Values not
			// found, or properties without a table, come back unchanged.
			string result = propertyValue;
			string[,] info = (string[,])ReplaceValues[propertyName];
			if (info != null)
			{
				for (int i=0; i<info.GetLength(0); i++)
				{
					if (info[i, 0] == propertyValue)
					{
						result = info[i, 1];
						break;
					}
				}
			}
			return result;
		}
		//--

		public static string GetPropertyValueByReplacer(string propertyName, string replacer)
		{
			// Inverse of GetPropertyValueReplacer: "Vertical Bar" gives "|". Unknown labels pass
			// through, so a custom separator such as "#" round-trips unchanged.
			string result = replacer;
			string[,] info = (string[,])ReplaceValues[propertyName];
			if (info != null)
			{
				for (int i=0; i<info.GetLength(0); i++)
				{
					if (info[i, 1] == replacer)
					{
						result = info[i, 0];
						break;
					}
				}
			}
			return result;
		}
		//--

		//-- Flat File Properties

		public object GetFlatFilePropertyValue(string propertyName)
		{
			// An empty property name yields null without reading the property; only string values
			// of table-backed properties are translated back from labels.
			object result = null;
			if (! CxUtils.IsEmpty(propertyName))
			{
				result = this[propertyName];
				if (ReplaceValues.Contains(propertyName) &&
					((result is string) == true))
				{
					result = GetPropertyValueByReplacer(propertyName, (string)result);
				}
			}
			return result;
		}
		//--

		public void SetFlatFilePropertyValue(string propertyName, object propertyValue)
		{
			// Empty property names are ignored. Table-backed string values are stored as their
			// labels, so the repository holds "Comma" rather than ",".
			if (! CxUtils.IsEmpty(propertyName))
			{
				if (ReplaceValues.Contains(propertyName) &&
					((propertyValue is string) == true))
				{
					this[propertyName] = GetPropertyValueReplacer(propertyName, (string)propertyValue);
				}
				else
				{
					this[propertyName] = propertyValue;
				}
			}
		}
		//--

		public virtual void InitFields(CxFlatFileDescription fileDescription)
		{
			// Brings the field list in line with the description by name. Existing fields are
			// re-initialised or removed, then descriptions that have no field yet are added. A
			// null description or field list leaves the fields untouched.
			if ((fileDescription != null) && (fileDescription.Fields != null))
			{
				foreach (CxFlatFileField field in this.Fields)
				{
					CxFlatFileFieldDescription fieldDescription = fileDescription.GetField(field.Name);
					if (fieldDescription != null)
					{
						field.Init(fieldDescription);
					}
					else
					{
						this.RemoveField(field);
					}
				}

				foreach (CxFlatFileFieldDescription fieldDescription in fileDescription.Fields)
				{
					if (this.GetField(fieldDescription.Name) == null)
					{
						this.AddField(fieldDescription);
					}
				}
			}
		}
		//--

		protected override bool GetIsPropertyReadOnly(CxAbstractProperty prop, bool currentValue)
		{
			bool result = currentValue;
			// Name and PhysicalName are read-only here whatever currentValue says; the base
			// decides for every other property.
			switch (prop.Name)
			{
				case "PhysicalName":   // Physical Name
					result = true;
					break;

				case "Name":   // Name
					result = true;
					break;

				default:
					result = base.GetIsPropertyReadOnly(prop, currentValue);
					break;
			}
			return result;
		}
		//-- 

		private void Init(CxFlatFileDescription fileDescription)
		{
			if (fileDescription != null)
			{
				// Called first so that predefined children, including the fields folder, exist
				// before the fields are synced.
				CreatePredefinedChildren();

				// debemos actualizar el nombre del objeto solo si no tiene uno o bien si se cambio de tabla.
				if ((CxUtils.IsEmpty(this.Name)) || ((!CxUtils.IsEmpty(fileDescription.Name)) && (this.Name.ToUpper() != fileDescription.Name.ToUpper())))
				{
					// The name check is case-insensitive, so a description name that differs only
					// in case keeps the current name; a new name is made unique through the
					// connection.
					this.Name = Connection.GetRecordSetUniqueName(fileDescription.Name, this);
				}

				this.PhysicalName = fileDescription.Name;
				this.Alignment = fileDescription.Alignment;
				this.FieldNamesInFirstLine = fileDescription.FieldNamesInFirstLine;
				// These setters go through SetFlatFilePropertyValue, so separator characters from
				// the description are stored as labels.
				this.FieldSeparator = fileDescription.FieldSeparator;
				this.FileType = fileDescription.FileType;
				this.NullCharacter = fileDescription.NullCharacter;
				this.PaddingCharacter = fileDescription.PaddingCharacter;
				this.QuoteCharacter = fileDescription.QuoteCharacter;
				this.RecordSeparator = fileDescription.RecordSeparator;
				this.InitFields(fileDescription);

				// Drops the cached writer connection so it is not kept across re-initialisation.
				m_WriterConnection = null;
			}
		}

		public override void Init(CxDbObjectDescription objDesc)
		{
			// Descriptions of any other type are ignored.
			if (objDesc is CxFlatFileDescription)
			{
				CxFlatFileDescription newFileDesc = (CxFlatFileDescription)objDesc;
				// Demo memory is cleaned when the field counts differ, or when any new field has
				// no existing field with the same name (case-insensitive) and LogicalDataType.
				// Example: existing ID:int, NAME:string against new id:int, NAME:date have equal
				// counts and a matching id, but NAME's type differs, so CleanDemoMemory runs
				// before the re-init.
				bool cleanControl = false;
				if (newFileDesc.Fields.Count != this.Fields.Count)
				{
					cleanControl = true;
				}
				else
				{
					foreach (IxField fld in newFileDesc.Fields)
					{
						bool cFlag = false;
						foreach (IxField fld1 in this.Fields)
						{
							if (fld.Name.ToUpper() == fld1.Name.ToUpper())
							{
								cFlag = true;
								// A name match with a different type fails this field at once,
								// even if another field with the same name follows.
								if (fld.LogicalDataType != fld1.LogicalDataType)
								{
									cFlag = false;
									break;
								}
							}
						}

						cleanControl = ! cFlag;
						if (cleanControl)
						{
							break;
						}
					}
				}

				if (cleanControl)
				{
					this.CleanDemoMemory();
				}

				this.Init((CxFlatFileDescription)objDesc);
			}
		}

		public override void Init(CxAbstractRecordSet recordSet, IList fieldNames, NxRecordSetInitOptions options)
		{
			base.Init(recordSet, fieldNames, options);
		}
		//--

		public void InitNewFile(CxAbstractRecordSet recordSet, string tableName)
		{
			// Esto es de plan intencional, para no borrar los campos ya definidos.
			base.Init(recordSet);

			this.PhysicalName = tableName;
			// The field gets a unique child name only when a parent exists and a physical name was
			// given; otherwise Name is left as is.
			if (this.Parent != null && CxUtils.NotEmpty(this.PhysicalName))
			{
				this.Name = this.Parent.GetUniqueChildName(this.PhysicalName, this);
			}

			// Application-wide defaults: FlatFileType is compared upper-cased, so "csv" selects
			// CSV and any other value selects fixed length.
			String ffType = (String)Application.GetOptionsPropertyValue("FlatFileType");
			Boolean ffNames = (Boolean)Application.GetOptionsPropertyValue("FlatFileFieldNamesInFirstLine");
			
			ffType = ffType.ToUpper();
			this.FileType = (ffType == "CSV") ? NxFileType.CSV : NxFileType.FixedLength;
			this.FieldNamesInFirstLine = ffNames;
		}
		//--

		public override bool GetIsOperationAllowed(NxConnectionOpenType openType)
		{
			// Reading and writing are the only open types allowed.
			return (openType == NxConnectionOpenType.ForWriting || openType == NxConnectionOpenType.ForReading);
		}

		protected override object GetWriterAdditionalData()
		{
			object result = null;
			// FileType only ever yields CSV or FixedLength, so one branch always runs and the
			// result is never null. Fixed-length info carries alignment and padding but no
			// separators or quote character.
			if (this.FileType == NxFileType.CSV)
			{
				CxCSVFileInfo csvInfo = new CxCSVFileInfo(this.PhysicalStorageFullName);
				// The property getters turn stored labels back into raw characters, so the writer
				// receives "," rather than "Comma".
				csvInfo.Columns             = Fields;
				csvInfo.ColumnSeparator     = this.FieldSeparator;
				csvInfo.NullReplace         = this.NullCharacter;
				csvInfo.HasHeader           = this.FieldNamesInFirstLine;
				csvInfo.QuoteCharacter      = this.QuoteCharacter;
				csvInfo.RowSeparator        = this.RecordSeparator;
				result = csvInfo;
			}
			else if (this.FileType == NxFileType.FixedLength)
			{
				CxFixedLengthFileInfo csvInfo = new CxFixedLengthFileInfo(this.PhysicalStorageFullName);
				csvInfo.Alingment			= this.Alignment;			
				csvInfo.Columns				= Fields;
				csvInfo.HasHeader			= this.FieldNamesInFirstLine;
				csvInfo.NullReplace			= this.NullCharacter;
				csvInfo.PaddingCharacter	= this.PaddingCharacter;
				result = csvInfo;
			}
			return result;
		}

		protected override DalvoTra.Data.CxAbstractConnection GetFinalConnection()
		{
			// Requires the connection to be a CxTextConnection; the cast throws otherwise.
			String newDir = ((CxTextConnection)Connection).Directory;

			// Si cambia la ruta, invalida el conector de escritura
			if (newDir != m_PreviousDirectory)
			{
				m_WriterConnection = null;
				m_PreviousDirectory = newDir;
			}
			return base.GetFinalConnection();
		}
		//--
		
		#region Interface IxFlatFile

		public string RecordSeparator
		{
			get {return (string)GetFlatFilePropertyValue("RecordSeparator");}
			set {SetFlatFilePropertyValue("RecordSeparator", value);}
		}

		public string FieldSeparator
		{
			get {return (string)GetFlatFilePropertyValue("FieldSeparator");}
			set {SetFlatFilePropertyValue("FieldSeparator", value);}
		}
		//--

		public string QuoteCharacter
		{
			get {return (string)GetFlatFilePropertyValue("QuoteCharacter");}
			set {SetFlatFilePropertyValue("QuoteCharacter", value);}
		}
		//--

		public string NullCharacter
		{
			get {return (string)GetFlatFilePropertyValue("NullCharacter");}
			set {SetFlatFilePropertyValue("NullCharacter", value);}
		}
		//--

		public char PaddingCharacter
		{
			get 
			{
				// Takes the first character of the stored value; null or empty storage yields a
				// space.
				string aux = (string)GetFlatFilePropertyValue("PaddingCharacter");
				char result = ' ';
				if (aux != null && aux.Length > 0)
				{
					result = aux[0];
				}
				return result;
			}
			set {SetFlatFilePropertyValue("PaddingCharacter", value);}
		}
		//--

		public bool FieldNamesInFirstLine
		{
			get {return (bool)GetFlatFilePropertyValue("FieldNamesInFirstLine");}
			set {SetFlatFilePropertyValue("FieldNamesInFirstLine", value);}
		}
		//--

		public NxFileType FileType
		{
			get 
			{
				string val = (string) GetFlatFilePropertyValue("FileType");
				return StringToFileType(val);
			}
			set 
			{
				// Stored as "CSV" or "FIXEDLENGTH", which StringToFileType reads back to the same
				// value.
				SetFlatFilePropertyValue("FileType", FileTypeToString(value));
			}
		}
		//--

		public NxFileFieldAlignment Alignment
		{
			get 
			{
				string val = (string) GetFlatFilePropertyValue("Alignment");
				return StringToAlingment(val);
			}
			set 
			{
				SetFlatFilePropertyValue("Alignment", AlingmentToString(value));
			}
		}
		//--

		String IxFlatFile.Name 
		{
			// The interface name is the physical name, while IxFieldsContainer.Name returns the
			// repository Name.
			get {return PhysicalName;}
		}
		//--

		private NxFileType StringToFileType(string str)
		{
			// Only the exact string "CSV" maps to CSV; anything else, including null or a
			// lowercase "csv", reads as FixedLength.
			if (str == "CSV")
			{
				return NxFileType.CSV;
			}
			else
			{
				return NxFileType.FixedLength;
			}
		}
		//--

		private string FileTypeToString(NxFileType val)
		{
			if (val == NxFileType.CSV)
			{
				return "CSV";
			}
			else
			{
				return "FIXEDLENGTH";
			}
		}
		//--

		private NxFileFieldAlignment StringToAlingment(string str)
		{
			// Only "RIGHT" gives right alignment; any other stored text, including null, gives
			// left.
			if (str == "RIGHT")
			{
				return NxFileFieldAlignment.Right;
			}
			else
			{
				return NxFileFieldAlignment.Left;
			}
		}
		//--

		private string AlingmentToString(NxFileFieldAlignment val)
		{
			if (val == NxFileFieldAlignment.Right)
			{
				return "RIGHT";
			}
			else
			{
				return "LEFT";
			}
		}
		//--

		public override CxFolder FieldsFolder
		{
			// Found by class name among the child objects; null until CreatePredefinedChildren
			// adds it.
			get {	return (CxFolder) Repository.FindObjectByClass(Objects, "DGFlatFileFieldsFolder"); }
		}
		#endregion Interface IxFlatFile

		#region Interface IxFieldsContainer
		protected static IDictionary ReplaceValues
		{
			get {return GetReplaceValues();}
		}
		//--

		String IxFieldsContainer.Name
		{
			get {return this.Name;}
		}
		//--

		#endregion Interface IxFieldsContainer
	}
}
