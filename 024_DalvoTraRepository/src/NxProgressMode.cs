/*
 * Chooses whether progress is reported as a message or as a percentage.
 */
namespace DalvoTra.Repository {
  public enum NxProgressMode {
    Message,
    Percent,
  }
}
