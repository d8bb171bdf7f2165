using System;
using System.IO;


namespace DalvoTra.Data.File
{
	/// <summary>
	/// Represents file information to be used with the CxFixedLengthFileInserter class.
	/// </summary>
	/// <seealso cref="DalvoTra.Data.File.CxFixedLengthFileInserter"/>
	public class CxFixedLengthFileInfo : CxAbstractFileInfo
	{
		/// <summary>
		/// The spelling of Alingment is part of the public property name used by the fixed-width
		/// inserter.
		/// </summary>
		private NxFileFieldAlignment m_Alingment;
		private char m_PaddingCharacter;

		public override bool IsFixedLength
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// Defines the alignment of the columns.
		/// </summary>
		public NxFileFieldAlignment Alingment 
		{
			get
			{
				return m_Alingment;
			}
			set
			{
				m_Alingment = value;
			}
		}

		/// <summary>
		/// Padding characacter.
		/// </summary>
		public char PaddingCharacter 
		{
			get
			{
				return m_PaddingCharacter;
			}
			set
			{
				m_PaddingCharacter = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of theCxFixedLengthFileInfo.
		/// </summary>
		/// <param name="fileName">File name.</param>
		/// <seealso cref="DalvoTra.Data.File.CxAbstractFileInfo.FileName" />
		public CxFixedLengthFileInfo (String fileName) : base (fileName)
		{
			// Defaults give left-aligned columns padded with spaces on the right.
			m_Alingment = NxFileFieldAlignment.Left;
			m_PaddingCharacter = ' ';
		}

		/// <summary>
		/// Validates the file information.
		/// </summary>
		/// <param name="messager">Error message builder.</param>
		/// <seealso cref="DalvoTra.Data.Messaging.IxMessager" />
		/// <seealso cref="DalvoTra.Data.File.CxAbstractFileInfo.Validate"/>
		public override void Validate(IxMessager messager)
		{
			base.Validate(messager);
			// A fixed-width file needs explicit columns, because each column's Length sets its
			// width. A null list and an empty list both give the same error.
			if (Columns == null)
				throw messager.BuildErrorMessage("WRITER_013", new string[0]);

			if (Columns.Count == 0)
				throw messager.BuildErrorMessage("WRITER_013", new string[0]);
		}
	}
}
