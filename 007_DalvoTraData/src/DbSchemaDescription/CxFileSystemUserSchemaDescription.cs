/*
 * User-schema level of a file-system schema tree, whose children are flat file descriptions. On
 * load it lists the files in the root's directory, using a predefined file definition where one
 * exists for the name, and then adds each predefined file not found on disk. The AddFile overloads
 * build a description through the matching NewFile overload and append it to the child list.
 * DeleteFile removes only descriptions marked as new. The root must be a
 * CxFileSystemSchemaDescription, because loading casts it to one.
 */
using System;
using System.Collections;
using DalvoTra.Data;
using DalvoTra.Data.File;
using DalvoTra.Utils;

namespace DalvoTra.Data.DbSchemaDescription {
  using System.IO;

  public class CxFileSystemUserSchemaDescription : CxDbObjectDescription {
    public CxFileSystemUserSchemaDescription(CxDbObjectDescription parent) :
      base(null, null, NxDbSchemaObjectType.DBUserSchema, parent) {}

    /// <summary>
    /// Drops two leading entries when the template has more than one, otherwise one. Example: {a,
    /// b, c} gives {c}; {a}, null and empty templates give an empty array.
    /// </summary>
    protected override string[] GetNextLevelTemplate(string[] template) {
      string[] nextLevelTemplate = null;
      if ((template == null) || (template.Length == 0)) {
        nextLevelTemplate = new string[0];
      } else {
        int skipLevel = template.Length > 1 ? 2 : 1;
        nextLevelTemplate = new string[template.Length - skipLevel];
        Array.Copy(template, skipLevel, nextLevelTemplate, 0, nextLevelTemplate.Length);
      }
      return nextLevelTemplate;
    }

    public void DeleteFile(CxFlatFileDescription flatFile) {
      // Null and files that are not new are left in the child list.
      if ((flatFile != null) && (flatFile.IsNewFile)) {
        m_Childs.Remove(flatFile);
      }
    }

    public void DeleteFile(string fileName) {
      DeleteFile((CxFlatFileDescription)SearchObject(new string[] {fileName}));
    }

    protected CxFlatFileDescription NewFile() {
      return new CxFlatFileDescription(this);
    }

    protected CxFlatFileDescription NewFile(string name, string description) {
      return new CxFlatFileDescription(name, description, this);
    }

    protected CxFlatFileDescription NewFile(string name) {
      return new CxFlatFileDescription(name, this);
    }

    protected CxFlatFileDescription NewFile(string name, NxFileFieldAlignment alignment, bool fieldNamesInFirstLine,
      string fieldSeparator, NxFileType fileType, string nullCharacter, char paddingCharacter, string quoteCharacter,
      string recordSeparator, string description) {
      return new CxFlatFileDescription(name, alignment, fieldNamesInFirstLine, fieldSeparator, fileType, nullCharacter,
        paddingCharacter, quoteCharacter, recordSeparator, description, this);
    }

    protected CxFlatFileDescription NewFile(IxFlatFile flatFile) {
      return new CxFlatFileDescription(flatFile, this);
    }

    public CxFlatFileDescription AddFile() {
      CxFlatFileDescription newFile = NewFile();
      if (newFile != null) {
        m_Childs.Add(newFile);
      }
      return newFile;
    }

    public CxFlatFileDescription AddFile(string name, string description) {
      CxFlatFileDescription newFile = NewFile(name, description);
      if (newFile != null) {
        m_Childs.Add(newFile);
      }
      return newFile;
    }

    public CxFlatFileDescription AddFile(string name) {
      CxFlatFileDescription newFile = NewFile(name);
      if (newFile != null) {
        m_Childs.Add(newFile);
      }
      return newFile;
    }

    public CxFlatFileDescription AddFile(string name, NxFileFieldAlignment alignment, bool fieldNamesInFirstLine,
      string fieldSeparator, NxFileType fileType, string nullCharacter, char paddingCharacter, string quoteCharacter,
      string recordSeparator, string description) {
      CxFlatFileDescription newFile = NewFile(name, alignment, fieldNamesInFirstLine, fieldSeparator, fileType,
        nullCharacter, paddingCharacter, quoteCharacter, recordSeparator, description);
      if (newFile != null) {
        m_Childs.Add(newFile);
      }
      return newFile;
    }

    protected CxFlatFileDescription AddFile(IxFlatFile flatFile) {
      CxFlatFileDescription newFile = NewFile(flatFile);
      if (newFile != null) {
        m_Childs.Add(newFile);
      }
      return newFile;
    }

    protected CxFlatFileDescription GetFile(string fileName) {
      string[] tempTemplate = new string[1];
      tempTemplate[0] = fileName;
      // The lookup by file name ignores case, unlike DeleteFile(string), which calls SearchObject
      // without a compare method.
      return (CxFlatFileDescription)SearchObject(tempTemplate, CxDbStringCompareType.SimpleCaseUnsensitive);
    }

    protected bool GetIsFileDescribed(string fileName) {
      return GetFile(fileName) != null;
    }

    protected override ArrayList LoadChilds() {
      ArrayList resultChilds = new ArrayList();

      string schemaDir = ((CxFileSystemSchemaDescription)SchemaDescription).Directory;
      if (!CxUtils.IsEmpty(schemaDir)) {
        // Directory.GetFiles lists only the directory's top level. Each file gets its defined
        // description if the root has one for that name, or else a bare description named after
        // the file.
        string[] files = Directory.GetFiles(schemaDir);
        foreach (string filePath in files) {
          string fileName = Path.GetFileName(filePath);
          IxFlatFile flatFile = ((CxFileSystemSchemaDescription)SchemaDescription).GetDefinedFile(fileName);
          if (flatFile != null) {
            resultChilds.Add(NewFile(flatFile));
          } else {
            resultChilds.Add(NewFile(fileName));
          }
        }
      }
      // Defined files whose names match no listed file, compared case-insensitively, are added as
      // well, so descriptions can exist for files absent from disk. An empty directory setting
      // yields only the defined files.
      foreach (IxFlatFile flatFile in ((CxFileSystemSchemaDescription)SchemaDescription).DefinedFiles) {
        bool found = false;
        foreach (IxFlatFile realFlatFile in resultChilds) {
          if (realFlatFile.Name.ToUpper() == flatFile.Name.ToUpper()) {
            found = true;
            break;
          }
        }
        if (!found) {
          resultChilds.Add(NewFile(flatFile));
        }
      }
      return resultChilds;
    }
  }
}
