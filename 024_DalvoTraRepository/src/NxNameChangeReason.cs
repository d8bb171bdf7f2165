/*
 * Gives why an import renamed an object: a duplicate or an incorrect name.
 */
namespace DalvoTra.Repository {
  public enum NxNameChangeReason {
    Duplicated,
    Incorrect,
  }
}
