using System;
using System.Collections;
using System.IO;

using DalvoTra.Data.DataManipulation;
using DalvoTra.Data.Formating;

namespace DalvoTra.Data.File
{
	/// <summary>
	/// Abstract file information as a base class for file readers.
	/// </summary>
	public abstract class CxAbstractFileInfo
	{
		private int m_BufferSize;
		private String m_FileName;
		private bool m_HasHeader;
		private ICollection m_Columns;
		private string m_NullReplace;
		private string m_RowSeparator;

		/// <summary>
		/// Lets callers tell the fixed-width layout apart from other file layouts without checking
		/// the type.
		/// </summary>
		public abstract bool IsFixedLength {get;}

		/// <summary>
		/// Buffer size for file IO.
		/// </summary>
		public int BufferSize
		{
			get
			{
				return m_BufferSize;
			}
			set
			{
				m_BufferSize = value;
			}
		}

		/// <summary>
		/// File name of the (to be) opened file.
		/// </summary>
		public String FileName
		{
			get
			{
				return m_FileName;
			}
			set
			{
				m_FileName = value;
			}
		}

		/// <summary>
		/// Specifies if the file has a header or not.
		/// </summary>
		public bool HasHeader
		{
			get
			{
				return m_HasHeader;
			}
			set
			{
				m_HasHeader = value;
			}
		}

		/// <summary>
		/// Defines the NULL replacement of the file.
		/// </summary>
		public string NullReplace 
		{
			get
			{
				return m_NullReplace;
			}
			set
			{
				m_NullReplace = value;
			}
		}

		/// <summary>
		/// Defines the row separator of the file.
		/// </summary>
		public string RowSeparator 
		{
			get
			{
				return m_RowSeparator;
			}
			set
			{
				m_RowSeparator = value;
			}
		}

		/// <summary>
		/// Defines the columns of the file, used for inserting talbes.
		/// </summary>
		/// <seealso cref="DalvoTra.Data.File.IxFileField"/>
		public ICollection Columns 
		{
			get
			{
				return m_Columns;
			}
			set
			{
				m_Columns = value;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="fileName">File name.</param>
		/// <seealso cref="DalvoTra.Data.File.CxAbstractFileInfo.FileName" />
		public CxAbstractFileInfo (String fileName)
		{
			// Defaults: no header, empty null replacement, a buffer size of 10000, no explicit
			// columns, and CRLF row separators.
			m_FileName = fileName;
			HasHeader = false;
			m_NullReplace = "";
			BufferSize = 10000;
			m_Columns = null;
			// Set through the property, so a derived class that overrides it would see this
			// initial value.
			this.RowSeparator = "\r\n";
		}

		/// <summary>
		/// Validates the file information.
		/// </summary> 
		/// <param name="messager">Error message builder.</param>
		/// <seealso cref="DalvoTra.Data.Messaging.IxMessager"/>
		public virtual void Validate(IxMessager messager)
		{
			// Only the buffer size is checked here. Derived layouts add their own checks after
			// calling this method.
			if (BufferSize <= 0 ) 
				throw messager.BuildErrorMessage("WRITER_014", new string[0]);
		}

		/// <summary>
		/// These lists are created lazily on first access and shared by all instances. The getters
		/// return the same array each time, so a caller that changes an element changes it for
		/// everyone.
		/// </summary>
		private static string[] m_CommonNullReplacements;
		private static string[] m_CommonColumnSeparators;
		private static string[] m_CommonRowSeparators;
		private static string[] m_QuoteCharacters;
		private static string[] m_PaddingCharacters;

		/// <summary>
		/// Private, unlike the other lists, so it is only reachable from this class.
		/// </summary>
		private static String[] CommonNullReplacements
		{
			get
			{
				if (m_CommonNullReplacements == null)
				{
					m_CommonNullReplacements = new String[1] {" "};
				}
				return m_CommonNullReplacements;
			}
		}

		public static String[] CommonColumnSeparators
		{
			get
			{
				if (m_CommonColumnSeparators == null)
				{
					m_CommonColumnSeparators = new String[4] {"|", ";", ",", "\t"};
				}
				return m_CommonColumnSeparators;
			}
		}

		public static String[] CommonRowSeparators
		{
			get
			{
				if (m_CommonRowSeparators == null)
				{
					// Row separator choices: LF or CRLF. CRLF is also the constructor default.
					m_CommonRowSeparators = new String[2] {"\n","\r\n"};
				}
				return m_CommonRowSeparators;
			}
		}


		public static String[] CommonQuoteCharacters
		{
			get
			{
				if (m_QuoteCharacters == null)
				{
					m_QuoteCharacters = new String[3] {"'", "\"", "`"};
				}
				return m_QuoteCharacters;
			}
		}

		public static String[] CommonPaddingCharacters
		{
			get
			{
				if (m_PaddingCharacters == null)
				{
					m_PaddingCharacters = new String[1] {" "};
				}
				return m_PaddingCharacters;
			}
		}
	}
}
