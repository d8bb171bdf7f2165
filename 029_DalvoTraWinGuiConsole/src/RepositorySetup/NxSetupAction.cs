namespace DalvoTra.WinGuiConsole.RepositorySetup
{
    /// <summary>
    /// What the repository setup does with a repository: connect to an existing one, create a new
    /// one, or migrate one.
    /// </summary>
    public enum NxSetupAction
    {
        Connect
        ,Create
        ,Migrate
        ,Install = Create
    }
}
