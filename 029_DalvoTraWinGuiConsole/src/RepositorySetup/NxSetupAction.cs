namespace DalvoTra.WinGuiConsole.RepositorySetup
{
    /// <summary>
    /// What the repository setup does with a repository: connect to an existing one, create a new
    /// one, or migrate one. Install is connecting, where nothing is installed: the setup dialog
    /// hides its Progress page (the run of the repository installer) then.
    /// </summary>
    public enum NxSetupAction
    {
        Connect
        ,Create
        ,Migrate
        ,Install = Connect
    }
}
