/*
 * Lists when an action runs; each alias shares the value of the member it names.
 */
namespace DalvoTra.Repository {
  public enum NxActionLaunchMode {
    OnDemand, Immediate = OnDemand,
    BeforeLoad, BeforeLoadApplication = BeforeLoad,
    AfterLoad, AfterLoadApplication = AfterLoad,
    FromCode
  }
}
