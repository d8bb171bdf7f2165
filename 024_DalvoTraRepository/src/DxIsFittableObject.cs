/*
 * Declares a predicate that takes a repository object and returns true or false.
 */
namespace DalvoTra.Repository {
  public delegate bool DxIsFittableObject(CxRepositoryObject obj);
}
