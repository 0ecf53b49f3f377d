namespace Dalsara.plus4revitDock16.Models.Activation
{
    /// <summary>
    /// JSON reply of the trial and activation server.
    /// </summary>
    public class Rootobject
    {
        public string error { get; set; }
    }
}
