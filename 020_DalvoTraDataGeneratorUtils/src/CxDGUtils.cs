/*
 * Static helpers that count running copies of the program, compact a Jet database through COM,
 * keep an OleDb table in line with a DataSet schema, convert paths, validate and number names, and
 * format times. EnsureTableValidity reads a table, drops it when its schema text differs and
 * rebuilds it from ComposeCreateTable, bracketing every name through EscapeIdentifier.
 * ConvertIntoRelativePath builds on IndexOfFolder and RemoveLastSlash, GetTimeUnit builds on
 * CoefficientToMillisecond, and GetUniqueName recurses through FindListByString until a name is
 * free. No fields hold state; ConvertIntoAbsolutePath changes the process current directory and
 * then restores it.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.IO;
using DevExpress.XtraEditors;
using DalvoTra.Utils;

namespace DalvoTra.DataGenerator.Utils
{
	public enum NxTimeUnits
	{
		HOUR,
		MINUTE,
		SECOND,
		MILLISECOND
	}

	public enum NxAutoOptions
	{
		OPTION_PROMPT = 0,
		OPTION_YES = 1,
		OPTION_NO = 2,
	}

	public class CxDGUtils
	{
		/// <summary>
		/// Counts running processes whose name exactly equals this one's, with the current process
		/// included, so any other program with the same name also adds to the count.
		/// </summary>
		public static int GetApplicationInstanceCount()
		{
            string processName = Process.GetCurrentProcess().ProcessName;
            int count = 0;
            Process[] processes = Process.GetProcesses();
            foreach ( Process process in processes )
            {
                if ( process.ProcessName == processName )
                {
                    count++;
                }
            }

            return count;
        } // GetApplicationInstanceCount

        public static void CompactAccessDB( string connectionString, string mdwfilename )
        {
            // JRO is created late-bound from its ProgID and called through reflection. The
            // compacted copy goes to a fixed temporary file, and only after CompactDatabase
            // returns is mdwfilename deleted and replaced by that copy, so mdwfilename is expected
            // to be the file the connection string opens.
            object[] args; 
            ///' Get a reference to the JET replication object.
            object jro = Activator.CreateInstance(
              Type.GetTypeFromProgID( "JRO.JetEngine" ) );

            ///' Compact the DB into the temporary location.
            args = new object[2] 
            { connectionString,
              "Provider=Microsoft.Jet.OLEDB.4.0;" +
              "Data Source=C:\\tempdb.mdb;" +
              "Jet OLEDB:Engine Type=5"
            };
            jro.GetType().InvokeMember(
              "CompactDatabase"
              , BindingFlags.InvokeMethod
              , null
              , jro
              , args );

            ///' Delete the original DB.
            File.Delete( mdwfilename );
            ///' Move the temp DB to the original location.
            File.Move( "C:\\tempdb.mdb", mdwfilename );
            ///' Release the COM object.
            Marshal.ReleaseComObject( jro );
            jro = null;
        } // CompactAccessDB

        /// <summary>
        /// Doubles closing brackets so a name fits inside [ ] quoting: a]b becomes a]]b. Null stays
        /// null.
        /// </summary>
        internal static string EscapeIdentifier( string name )
        {
            return name == null ? null : name.Replace( "]", "]]" );
        } // EscapeIdentifier

        /// <summary>
        /// Needs an open connection. The table's schema, learned by filling a DataSet with all its
        /// rows, must match the schema text of schemaDataset exactly; otherwise the table is
        /// dropped, losing its rows, and recreated. Any OleDbException on the read is taken to mean
        /// the table is missing.
        /// </summary>
        public static void EnsureTableValidity( OleDbConnection connection, string tableName, DataSet schemaDataset )
        {
            bool exist = true;
            bool isValid = false;
            try
            {
                DataSet dataset = new DataSet();
                string sql = "select * from [" + EscapeIdentifier( tableName ) + "]";
                using ( OleDbDataAdapter adapter = new OleDbDataAdapter( sql, connection ) )
                {
                    adapter.Fill( dataset );
                }

                string sXmlSchema = schemaDataset.GetXmlSchema();
                string sXml = dataset.GetXmlSchema();
                isValid = sXmlSchema == sXml;
            }
            catch ( System.Data.OleDb.OleDbException )
            {
                exist = false;
            }

            if ( exist && !isValid )
            {
                string sql = "drop table [" + EscapeIdentifier( tableName ) + "]";
                using ( OleDbCommand command = new OleDbCommand( sql, connection ) )
                {
                    command.ExecuteNonQuery();
                }

                exist = false;
            }

            if ( !exist )
            {
                // Only the first table of schemaDataset is used.
                string sql = ComposeCreateTable( tableName, schemaDataset.Tables[0] );
                using ( OleDbCommand command = new OleDbCommand( sql, connection ) )
                {
                    command.ExecuteNonQuery();
                }
            }
        } // EnsureTableValidity

        /// <summary>
        /// Uses a connection of its own, separate from any connection the caller holds.
        /// </summary>
        public static void TruncateTable( string connectionString, string tableName )
        {
            string sql = "truncate table [" + EscapeIdentifier( tableName ) + "]";
            using ( OleDbConnection connection = new OleDbConnection( connectionString ) )
            {
                connection.Open();

                using ( OleDbCommand command = new OleDbCommand( sql, connection ) )
                {
                    command.ExecuteNonQuery();
                }
                connection.Close();
            }
        } // TruncateTable

        /// <summary>
        /// Strings become NVARCHAR(2000), DateTime becomes DATETIME, and every other type, bool
        /// included, becomes NUMERIC. For example, columns Name (string) and Age (int) give [Name]
        /// NVARCHAR(2000), then [Age] NUMERIC.
        /// </summary>
        public static string ComposeCreateTable( string tableName, DataTable schemaTable )
        {
            string sql = "create table [" + EscapeIdentifier( tableName ) + "]\n(\n";
            foreach ( DataColumn column in schemaTable.Columns )
            {
                string columnName = column.ColumnName;
                Type dataType = column.DataType;
                string emlDataType = (dataType == typeof( string )) ? "NVARCHAR(2000)" :
                    ((dataType == typeof( DateTime )) ? "DATETIME" : "NUMERIC");

                sql += "  [" + EscapeIdentifier( columnName ) + "] " + emlDataType + ",\n";
            }
            // Every column line ends with a comma and a newline, so trimming that suffix once
            // removes the comma after the last column.
            sql = CxUtils.TrimSuffix( sql, ",\n" ) + "\n)";

            return sql;
        } // ComposeCreateTable
		
        /// <summary>
        /// CreateDirectory returns the folder whether it already existed or had to be made, so the
        /// path exists once the call returns.
        /// </summary>
        public static string GetDocumentsFolder()
        {
            string path = Environment.GetFolderPath( Environment.SpecialFolder.Personal );
            DirectoryInfo directoryInfo = Directory.CreateDirectory( path );
            return directoryInfo.FullName;
        } // GetDocumentsFolder

        /// <summary>
        /// Nothing happens if either list is null. An ArrayList takes the source in one call, other
        /// lists take it item by item, and duplicates are kept.
        /// </summary>
        public static void AddRange( IList source, IList destination )
        {
            if ( ((destination != null) && (source != null)) )
            {
                if ( destination is System.Collections.ArrayList )
                {
                    (destination as System.Collections.ArrayList).AddRange( source );
                }
                else
                {
                    foreach ( object obj in source )
                    {
                        destination.Add( obj );
                    }
                }
            }
        } // AddRange

        /// <summary>
        /// Adds only items that IndexOf, and so Equals, does not find in destination. A repeated
        /// source item is added once, because its second copy finds the first.
        /// </summary>
        public static void Union( IList source, IList destination )
        {
            if ( (source != null) && (destination != null) )
            {
                foreach ( object obj in source )
                {
                    if ( destination.IndexOf( obj ) < 0 )
                    {
                        destination.Add( obj );
                    }
                }
            }
        } // Union

        /// <summary>
        /// Ignores path and returns the platform's separator.
        /// </summary>
        public static string GetDirSeparator( string path )
        {
            string dirSeparator = Path.DirectorySeparatorChar.ToString();
            return dirSeparator;
        } // GetDirSeparator

        /// <summary>
        /// Bare drive roots such as C:\, which are under four characters with a colon second, keep
        /// their separator, while C:\data\ becomes C:\data. Only one trailing separator is removed,
        /// and the path needs at least two characters for the colon test.
        /// </summary>
        public static string RemoveLastSlash( string path )
        {
            string slash = GetDirSeparator( path );
            
            // we shout always keep heading slash for Windows
            if ( path.Length < 4 && path.Substring( 1, 1 ) == ":" ) return path;

            return path.EndsWith( slash ) ? path.Substring( 0, path.Length - slash.Length ) : path;
        } // RemoveLastSlash

        /// <summary>
        /// Returns the first occurrence that ends at the path's end or right before a separator.
        /// For example, seeking data in c:\work\data2\data\f skips data2 and returns 14. The start
        /// of a match is not checked. An empty folderLow, or one ending in a separator, gets the
        /// first plain IndexOf hit.
        /// </summary>
        private static int IndexOfFolder( string pathLow, string folderLow )
        {
            int index = pathLow.IndexOf( folderLow );
            while ( index != -1 && folderLow.Length > 0 &&
                    !folderLow.EndsWith( "\\" ) && !folderLow.EndsWith( "/" ) )
            {
                int end = index + folderLow.Length;
                if ( end == pathLow.Length || pathLow[end] == '\\' || pathLow[end] == '/' )
                {
                    break;
                }
                index = pathLow.IndexOf( folderLow, index + 1 );
            }
            return index;
        } // IndexOfFolder

        /// <summary>
        /// Matches on lowercase copies but cuts the result from path, which keeps its case. When
        /// currPath is a folder inside path, that prefix and one separator are removed:
        /// C:\a\b\f.txt against C:\a gives b\f.txt. Otherwise the loop below climbs currPath.
        /// </summary>
        public static string ConvertIntoRelativePath( string path, string currPath )
        {
            string slash = Path.DirectorySeparatorChar.ToString();
            string down = ".." + slash; // move down one directory ("..\")

            string origPathLow = path.ToLower();
            string origPath    = path;
            string relCurrPathLow = currPath.ToLower();

            ///////// find if currPath is substring of path
            int sub_index  = IndexOfFolder( origPathLow, relCurrPathLow );

            int index      = 0;
            int moveCounts = 0;
            string middlePathLow;
            if ( sub_index == -1 ) // currPath is not a substring of path
            {
                middlePathLow = relCurrPathLow.Replace( "/", slash );
                middlePathLow = RemoveLastSlash( middlePathLow );

                // Each pass drops the last folder of currPath and counts a step while the rest is
                // not in path. For C:\a\b\f.txt against C:\a\c\d, C:\a\c misses (moveCounts 1) and
                // C:\a hits at 0. Five characters are then cut to leave b\f.txt, and moveCounts +
                // 1 steps give ..\..\b\f.txt. With no common prefix, as across drives, path comes
                // back as given.
                do
                {
                    /////// remove the last directory portion of currPath
                    index = middlePathLow.LastIndexOf( slash );
                    if ( index != -1 )
                    {
                        middlePathLow = middlePathLow.Substring( 0, index );
                        ///////// find if currPath is substring of path
                        index = IndexOfFolder( origPathLow, middlePathLow );
                        if ( index == -1 )
                        {
                            /////// remove the last directory portion of currPath and count it
                            ++moveCounts;
                        }
                        else
                        {
                            /////// convert path
                            /////// 1)
                            int cut = Math.Min( index + middlePathLow.Length + 1, origPathLow.Length );
                            origPathLow = origPathLow.Substring( cut );
                            origPath    = origPath.Substring( cut );

                            /////// 2)
                            middlePathLow = "";
                            for ( int i = 0; i <= moveCounts; ++i )
                            {
                                middlePathLow += down; // move down one directory ("..\")
                            }

                            origPathLow = middlePathLow + origPathLow;
                            origPath    = middlePathLow + origPath;

                            middlePathLow = ""; // to exit do
                        }
                    }
                    else
                    {
                        middlePathLow = "";
                    }
                } while ( middlePathLow.Length > 0 ); // do
            }
            else if ( !CxUtils.IsEmpty( relCurrPathLow ) ) // currPath is a substring of path
            {
                /////// remove currPath substring 
                if ( path.ToLower() != relCurrPathLow )
                {
                    // The extra 1 skips the separator after currPath. Identical paths, ignoring
                    // case, give an empty string below.
                    origPathLow = path.Substring( sub_index + relCurrPathLow.Length + 1 );
                    origPath    = path.Substring( sub_index + relCurrPathLow.Length + 1 );
                }
                else
                {
                    origPathLow = ""; // equals
                    origPath    = "";
                }
            }

            return origPath;
        } // ConvertIntoRelativePath

        /// <summary>
        /// Resolves path against pathToCompare by making it the process current directory for
        /// Path.GetFullPath. For example, ..\data with C:\proj\sub gives C:\proj\data, and absolute
        /// paths come back normalised. The finally block restores the old directory even if
        /// SetCurrentDirectory throws, but other threads see the change while the call runs.
        /// </summary>
        public static string ConvertIntoAbsolutePath( string path, string pathToCompare )
        {
            ///   path        ,  pathToCompare, path[0]=='.' absolutePath = pathToCompare + dirSeparator + path
            ///   path       !=  pathToCompare, path[0]!='.' absolutePath = path
            ///   path       ==  null         , absolutePath = pathToCompare + dirSeparator + "."
            if ( CxUtils.IsEmpty( path ) )
            {
                // This is a literal backslash, not the platform separator.
                return pathToCompare + @"\.";
            }

            string oldPath = Directory.GetCurrentDirectory();
            try
            {
                if ( !CxUtils.IsEmpty( pathToCompare ) )
                {
                    Directory.SetCurrentDirectory( pathToCompare );
                }
                return Path.GetFullPath( path );
            }
            finally
            {
                Directory.SetCurrentDirectory( oldPath );
            }
        } // ConvertIntoAbsolutePath

        /// <summary>
        /// Runs s through CxUtils.GetJScriptString, then drops at most one double quote from each
        /// end.
        /// </summary>
        public static string TrimLeadEndQuotes( string s )
        {
            string jScriptString = CxUtils.GetJScriptString( s );
            if ( jScriptString.StartsWith( "\"" ) )
            {
                jScriptString = jScriptString.Substring( 1 );
            }

            if ( jScriptString.EndsWith( "\"" ) )
            {
                jScriptString = jScriptString.Substring( 0, jScriptString.Length - 1 );
            }
            return jScriptString;
        } // TrimLeadEndQuotes

        /// <summary>
        /// Allows only ASCII letters, digits and underscore, with no digit first. For example, 2abc
        /// fails on its first character and my-var fails on the hyphen, and the reason goes to
        /// errorDescription. With emptyCheck false, an empty name gets the placeholder a as its
        /// first character and so passes the digit test.
        /// </summary>
        public static bool IsValidJScriptName( string name, out string errorDescription, bool emptyCheck )
        {
            errorDescription = null;
            if ( emptyCheck && CxUtils.IsEmpty( name ) )
            {
                errorDescription = "Empty name.";
                return false;
            }
            string digits       = @"1234567890";
            string alphaNumeric = digits + @"_qwertyuiopasdfghjklzxcvbnm";
            string firstChar    = !CxUtils.IsEmpty( name ) ? name.Substring( 0, 1 ) : "a";
            if ( digits.IndexOf( firstChar ) != -1 ) // can not start with digit
            {
                errorDescription = string.Format( @"""{0}"" can not have digit as the first character.", name );
                return false;
            }
            string lower = name.ToLower();
            for ( int i = 0; i < lower.Length; ++i )
            {
                char c = lower[i];
                if ( alphaNumeric.ToLower().IndexOf( c ) == -1 )
                {
                    errorDescription = string.Format( @"Invalid symbol ""{0}"" in ""{1}"".", c.ToString(), name );
                    return false;
                }
            }

            return true;
        } // IsValidJScriptName

        /// entry is entry as string
        public static object FindListByString( IList list, string name )
        {
            // Returns the first item whose ToString text equals name, case included, or null.
            foreach ( object listItem in list )
            {
                if ( listItem.ToString() == name )
                {
                    return listItem;
                }
            }

            return null;
        } // FindListByString

        /// <summary>
        /// Handles only three-character text; the middle character is ignored and rewritten as a
        /// hyphen. A reversed range restarts at the start and steps up once, stopping at maxValue,
        /// so d-a gives d-e. With IsNonLetter it keeps stepping past control characters, letters,
        /// digits, commas and hyphens, so #-! gives #-$.
        /// </summary>
        static public string ProcessTextEditValue( string strValue, char maxValue, bool IsNonLetter )
        {
            string text = strValue;

            if ( text.Length != 3 )
            {
                return strValue;
            }

            char begChar = text[0];
            char endChar = text[2];
            if ( endChar < begChar )
            {
                endChar = begChar;
                do
                {
                    if ( endChar != maxValue )
                    {
                        endChar++;
                    }
                } while ( IsNonLetter && (Char.IsControl( endChar ) || Char.IsLetterOrDigit( endChar ) || endChar == ',' || endChar == '-') ); // for accept text with numbers
            }
            return begChar.ToString() + "-" + endChar.ToString();
        } // ProcessTextEditValue
        
        /// <summary>
        /// Ignores senders that are not a TextEdit and text under three characters. Longer text is
        /// cut to its first and third characters, and Text is written even when unchanged. A
        /// reversed range ends one above the start, or at the start when that is maxValue, so c-a
        /// gives c-d.
        /// </summary>
        static public void ProcessTextEditValue( object sender, char maxValue )
        {
            TextEdit textEdit = sender as TextEdit;
            if ( textEdit == null )
            {
                return;
            }

            string text = textEdit.Text;

            if ( text.Length < 3 )
            {
                return;
            }

            char begChar = text[0];
            char endChar = text[2];
            if ( endChar < begChar )
            {
                if ( begChar == maxValue )
                {
                    endChar = begChar;
                }
                else
                    endChar = (char)(begChar + 1);
            }
            textEdit.Text = begChar.ToString() + "-" + endChar.ToString();
        } // ProcessTextEditValue
        
        /// <summary>
        /// Recurses until no item's text equals the name. A plain name gains ' (2)', and a numbered
        /// one has the number after its last ( raised by one. With Gen and Gen (2) taken, Gen gives
        /// Gen (3).
        /// </summary>
        public static string GetUniqueName( IList existingNames, string name )
        {
            if ( FindListByString( existingNames, name ) == null )
            {
                return name;
            }
            
            Regex regex = new Regex( @".*\([0-9]*\)", RegexOptions.IgnoreCase );
            bool namePatternFound = regex.Match( name ).Success;
            if ( namePatternFound )
            {
                int begIndex = name.LastIndexOf( "(" );
                // Drops the character before (, which is the space of the suffix, and reads digits
                // up to the next-to-last character, so ) must end the name.
                string newName = name.Substring( 0, begIndex - 1 );
                string charNum = name.Substring( begIndex + 1, name.Length - begIndex - 2 );
                int num = CxUtils.ParseInt( charNum, 1 );

                return GetUniqueName( existingNames, string.Format( "{0} ({1})", newName, num + 1 ) );
            }
            
            return GetUniqueName( existingNames, name + " (2)" );
        } // GetUniqueName

        /// <summary>
        /// Formats the specified span.
        /// </summary>
        /// <param name="ts">The TimeSpan.</param>
        /// <returns>Formatted time.</returns>        
        public static string FormatTimeSpan( TimeSpan ts )
        {
            // Only the seconds component shows, rounded up with its milliseconds, so 4.2 s gives 5
            // sec and 59.5 s gives 60 sec. Minutes appear when non-zero or when there are hours.
            // Hours use whole TotalHours, so days fold in: an hour and 3.5 s gives 1 hours 0 min 4
            // sec.
            string sResult = "" + (int)Math.Ceiling( ((double)ts.Seconds) + ((double)ts.Milliseconds) / 1000 ) + " sec";
            if ( ts.Minutes != 0 || (int)ts.TotalHours != 0 )
            {
                sResult = "" + ts.Minutes + " min " + sResult;
            }
            if ( ts.TotalHours >= 1 )
            {
                sResult = "" + ((int)ts.TotalHours) + " hours " + sResult;
            }
            return sResult;
        } // FormatTimeSpan

        /// <summary>
        /// Convert value to time string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Time string.</returns>        
        public static string ConvertTimeToString( object value )
        {
            // A DateTime counts as the time since the fixed base date below, and a decimal counts
            // as days, so 0.5 gives 12 hours 0 min 0 sec. Other types, null included, give an
            // empty string.
            string result;
            if ( value is DateTime ) // DateTime
            {
                result = FormatTimeSpan( ((DateTime)value).Subtract( new DateTime( 1900, 1, 1 ) ) );
            }
            else if ( value is decimal ) // Decimal
            {
                // 10,000,000 ticks of 100 ns make one second.
                result = FormatTimeSpan( new TimeSpan( (long)(Convert.ToDouble( (decimal)value ) * 24 * 60 * 60 * 10000000) ) );
            }
            else
            {
                result = "";
            }
            return result;
        } // ConvertTimeToString

        /// <summary>
        /// Gets the coefficient converting the given NxTimeUnits unit to milliseconds.
        /// </summary>
        public static int CoefficientToMillisecond( NxTimeUnits unit )
        {
            // MILLISECOND and any unnamed value keep the factor 1.
            int result = 1;
            switch ( unit )
            {
                case NxTimeUnits.HOUR:
                    result = 3600000;
                    break;
                case NxTimeUnits.MINUTE:
                    result = 60000;
                    break;
                case NxTimeUnits.SECOND:
                    result = 1000;
                    break;
            }
            return result;
        } // CoefficientToMillisecond

        /// <summary>
        /// Picks the largest unit with at least one whole unit in intValue milliseconds, exact
        /// multiple or not. For example, 90000 gives 0 hours but 1 minute, so it returns MINUTE for
        /// 1.5 minutes. Zero and negative values give MILLISECOND.
        /// </summary>
        public static NxTimeUnits GetTimeUnit( int intValue )
        {
            if ( intValue / CoefficientToMillisecond( NxTimeUnits.HOUR ) > 0 )
            {
                return NxTimeUnits.HOUR;
            }
            else if ( intValue / CoefficientToMillisecond( NxTimeUnits.MINUTE ) > 0 )
            {
                return NxTimeUnits.MINUTE;
            }
            else if ( intValue / CoefficientToMillisecond( NxTimeUnits.SECOND ) > 0 )
            {
                return NxTimeUnits.SECOND;
            }
            else
            {
                return NxTimeUnits.MILLISECOND;
            }
        } // GetTimeUnit

        /// <summary>
        /// Scans linearly and matches where a stored key's CompareTo returns 0, not by hash. Each
        /// key must implement IComparable or the loop's cast fails.
        /// </summary>
        public static bool DictContainsKey( IDictionary dict, IComparable key )
        {
            if ( dict.Keys != null )
            {
                foreach ( IComparable _key in dict.Keys )
                {
                    if ( _key.CompareTo( key ) == 0 )
                    {
                        return true;
                    }
                }
            }
            return false;
        } // DictContainsKey

        /// <summary>
        /// Uses the same scan as DictContainsKey, but CompareTo runs on the search key. Null means
        /// either no match or a stored null value.
        /// </summary>
        public static object GetDictElement( IDictionary dict, IComparable key )
        {
            if ( dict.Keys != null )
            {
                foreach( DictionaryEntry dictElement in dict)
                {
                    if ( key.CompareTo( dictElement.Key ) == 0 )
                    {
                        return dictElement.Value;
                    }
                }
            }
            return null;
        } // GetDictElement
    } // CxDGUtils
} // namespace
