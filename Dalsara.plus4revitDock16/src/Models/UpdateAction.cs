namespace Dalsara.plus4revitDock16.Models
{
    /// <summary>
    /// Update option: Allow installs updates on request only, Notify also marks apps that have a
    /// newer version in the store, Auto also installs those at startup.
    /// </summary>
    public enum UpdateAction
    {
        Allow,
        Notify,
        Auto
    }
}
