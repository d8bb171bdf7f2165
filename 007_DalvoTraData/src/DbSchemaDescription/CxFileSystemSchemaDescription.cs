/*
 * Describes a directory of flat files as a database schema. The root holds one catalog
 * description, names compare case-insensitively, and writes go through a CxFileConnection on the
 * same directory. The caller's collection of IxFlatFile definitions can be searched by file name.
 * The user schema is found by searching the object tree from this root.
 */
namespace DalvoTra.Data.DbSchemaDescription
{
	using System;
	using System.Collections;
	using DalvoTra.Data.File;

	/// <summary>
	/// Summary description for CxFileSystemDescription.
	/// </summary>
	public class CxFileSystemSchemaDescription : CxSchemaDescription
	{
      protected string  m_Directory;
      protected ICollection m_DefinedFiles;

      public override DxDbSchemaStringCompareMethod DefaultCompareMethod
      {
         get
         {
            return CxDbStringCompareType.SimpleCaseUnsensitive;
         }
      }


      // files are collection of IxFlatFile

      //------------------------------------------------------------------
      public CxFileSystemSchemaDescription(string directory, ICollection definedFiles) : base(NxSchemaDescriptionType.FileSystem, "Provider=Microsoft.Jet;Property=TEXT;Initial Catalog="+directory)
      {
         // The directory is also placed after Initial Catalog= in the description string passed to
         // the base constructor.
         m_Directory = directory;
         m_DefinedFiles = definedFiles;
      } 

      //------------------------------------------------------------------
      protected override ArrayList LoadChilds()
      {
         ArrayList details = new ArrayList();
         // The only child is a catalog description created with a null first argument and this
         // schema as its second.
         details.Add(new CxFileSystemCatalogDescription(null, this));
         return details;
      }


      //------------------------------------------------------------------
      public CxFileSystemUserSchemaDescription GetUserSchemaDescription()
      {
         // Searches with a two-level path whose names are both null; a found object of another
         // type makes the cast throw InvalidCastException.
         string[] levelsName = new string[2];
         return (CxFileSystemUserSchemaDescription)SearchObject(levelsName);
      }


      //------------------------------------------------------------------
      public override string GetFullName()
      {
         return Directory;
      }


      //----------------------------------------------------------
      public override string GetDbSpecificFullName()
      {
         return FullName;
      }


      //------------------------------------------------------------------
      public IxFlatFile GetDefinedFile(string fileName)
      {
         IxFlatFile definedFile = null;
         // Names compare upper-cased and the loop does not stop early, so among several matching
         // files the last one is returned; null means none matched.
         foreach(IxFlatFile f in DefinedFiles)
         {
            if(f.Name.ToUpper()==fileName.ToUpper())
            {
               definedFile = f;
            }
         }
         return definedFile;
      }

      //------------------------------------------------------------------
      public bool GetIsFileDefined(string fileName)
      {
         return GetDefinedFile(fileName)!=null;
      }


      //------------------------------------------------------------------
      public string Directory
      {
         get
         {
            return m_Directory;
         }
      }

      //------------------------------------------------------------------
      public ICollection DefinedFiles
      {
         get
         {
            return m_DefinedFiles;
         }
         set
         {
            m_DefinedFiles = value;
         }
      }

      //------------------------------------------------------------------
      public CxFileSystemUserSchemaDescription UserSchemaDescription
      {
         get
         {
            // Runs the search again on every read rather than keeping the result.
            return GetUserSchemaDescription();
         }
      }


      protected override CxAbstractConnection GetWriterConnection()
      {
         // Each call creates a new connection with a new CxSimpleMessager.
         return new CxFileConnection(new CxSimpleMessager(), Directory);
      }
   }
}
