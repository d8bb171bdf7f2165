/*
 * Chooses whether loading children covers all levels or only the next one.
 */
namespace DalvoTra.Repository {
  public enum NxChildrenLoadLevel {
    All,
    NextLevel
  }
}
