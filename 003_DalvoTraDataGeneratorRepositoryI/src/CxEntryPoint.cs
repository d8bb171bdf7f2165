/*
 * Entry point: clears the providers directory, runs the DataGenerator installer on the
 * command-line arguments and passes any exception to its HandleException.
 */
using System;
using DalvoTra.Data;

namespace DalvoTra.DataGenerator.RepositoryInstaller {
  public class CxEntryPoint {
    [STAThread]
    static void Main(string[] args)
    {
      CxConnectionImplDesc.ProvidersDirectory = "";
      using (CxDataGeneratorInstaller installer = new CxDataGeneratorInstaller(args)) {
        try {
          installer.Run();
        } catch (Exception e) {
          installer.HandleException(e);
        }
      }
    }
  }
}
