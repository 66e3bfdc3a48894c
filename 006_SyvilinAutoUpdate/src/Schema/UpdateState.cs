namespace Syvilin.AutoUpdate.Schema
{
    public enum UpdateState
    {
        None,
        BeforeUninstall,
        BeforeInstall
    }
}
