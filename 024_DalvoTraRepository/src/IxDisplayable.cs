/*
 * Declares what a displayable item exposes: console attributes looked up by name, its list of
 * actions and its application.
 */
using System.Collections;

namespace DalvoTra.Repository {
  public interface IxDisplayable {
    string GetConsoleAttr(string attrName);
    bool HasConsoleAttr(string attrName);
    bool HasNonEmptyConsoleAttr(string attrName);
    IList GetActions();
    CxRepositoryApplication GetApplication();
  }
}
