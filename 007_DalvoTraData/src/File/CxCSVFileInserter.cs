/*
 * Writes records to a delimited text file. Each value is formatted through its column's format
 * info and wrapped in the quote character, with embedded quotes doubled. Fields are joined by the
 * column separator and each row ends with the row separator. The constructor prepares appending to
 * an existing file by making sure its last row is terminated. CreateFileStructure optionally
 * writes a header of quoted column names, and each Process call then writes one row from
 * CurrentRecord.
 */
using System;
using System.Collections;
using System.IO;

using DalvoTra.Data;
using DalvoTra.Data.Formating; 

namespace DalvoTra.Data.File
{
// ============================================================================

public class CxCSVFileInserter : CxFileAbstractInserter
{
//----------------------------------------------------------------------

  private CxCSVFileInfo m_FileInfo;

//----------------------------------------------------------------------

public 
    CxCSVFileInserter(
    CxFileConnection      connection,
    String                storageName,
    ICollection           columns,
    StreamWriter          writer,
    CxCSVFileInfo         info
    ) 
: base(connection, storageName, columns, writer, info)
{
  m_FileInfo = info;

  if (m_FileInfo.RowSeparator == null || m_FileInfo.RowSeparator.Length == 0) 
     return;
  
  int l = m_FileInfo.RowSeparator.Length;
  long currentPos = Writer.BaseStream.Position;

  // Files shorter than the separator are left as they are.
  if (currentPos < l)
      return;

  StreamReader reader = 
      CxFileConnection.GetFileStreamReader(connection.InitialCatalog, storageName, 1024, connection.Messager);

  // Seeks l bytes back from the writer's position and reads l characters. Example: with separator
  // \r\n, a file ending in x;y gets \r\n appended, while one already ending in \r\n gets nothing,
  // so the next row never runs onto the last.
  reader.BaseStream.Seek(currentPos - l, SeekOrigin.Begin);
  char[] readBuf = new char[l];
  
  reader.Read(readBuf, 0, l);
  reader.Close();

  if (new String(readBuf) == m_FileInfo.RowSeparator)
      return;

  Writer.Write(m_FileInfo.RowSeparator);  
}

//----------------------------------------------------------------------

private CxCSVFileInfo FileInfo { get {return m_FileInfo;} }

//----------------------------------------------------------------------

public override void Process()
{
    for (int i = 0; i < CurrentRecord.Length; i++) 
    {
      try
      {
        // Mapper turns the record position into the file column position, so values land in file
        // column order.
        StringFieldValues[Mapper.GetOriginalInx(i)] = 
            FormatColumnValue(CurrentRecord[i], AffectedFormattedColumns[i].FormatInfo);
      }
      catch (Exception exc)
      {
        throw m_Connection.Messager.BuildErrorMessage(
              "WRITER_045"
            , "FIELD_NAME"  , AffectedFormattedColumns[i].Name
            , "ERROR_TEXT"  , exc.Message
            );
      }
    }
    
    for (int i = 0; i != StringFieldValues.Length; i++) 
    {
      if (StringFieldValues[i] != null) 
      {
        Writer.Write(StringFieldValues[i]);
      }
      else 
      {
        // A slot with no value is written as the formatted null, quoted like any other value.
        try { Writer.Write(FormatColumnValue(null, null)); }
        catch (Exception exc)
        {
          throw m_Connection.Messager.BuildErrorMessage(
                "WRITER_045"
              , "FIELD_NAME"  , AffectedFormattedColumns[i].Name
              , "ERROR_TEXT"  , exc.Message
              );
        }
      } 
      
     // The separator goes only between fields, so a row of n fields has n-1 separators.
     if (i < StringFieldValues.Length - 1)
       Writer.Write(FileInfo.ColumnSeparator); 
    }
    
    Writer.Write(FileInfo.RowSeparator);
    
    m_ProcessedRows ++;
}

//----------------------------------------------------------------------

protected override String FormatColumnValue(Object str, CxAbstractFormatInfo formatInfo)
{
 String str2Write = base.FormatColumnValue(str, formatInfo);
 
 if (FileInfo.QuoteCharacter == null || FileInfo.QuoteCharacter == "")
     return str2Write;
     
 // Embedded quotes are doubled before wrapping. Example: with quote " the value a"b is written as
 // "a""b".
 str2Write = str2Write.Replace(FileInfo.QuoteCharacter, FileInfo.QuoteCharacter + FileInfo.QuoteCharacter);

 return  FileInfo.QuoteCharacter + str2Write + FileInfo.QuoteCharacter;  
}

// ---------------------------------------------------------------------

public override void CreateFileStructure()
{
// Header names go through the same quoting as values, with a null format info.
if (!FileInfo.HasHeader)
    return;

  for (int i = 0; i < StorageColumns.Length; i++) 
  {
      try { Writer.Write(FormatColumnValue(StorageColumns[i].Name, null)); }
      catch (Exception exc)
      {
        throw m_Connection.Messager.BuildErrorMessage(
              "WRITER_045"
            , "FIELD_NAME"  , AffectedFormattedColumns[i].Name
            , "ERROR_TEXT"  , exc.Message
            );
      }
      
     if (i < StorageColumns.Length - 1)
       Writer.Write(FileInfo.ColumnSeparator); 
  }
  
  Writer.Write(FileInfo.RowSeparator);
  
  // Flushed so the header reaches the stream even if no row follows.
  Writer.Flush();
}
//----------------------------------------------------------------------
}

// ============================================================================
}
