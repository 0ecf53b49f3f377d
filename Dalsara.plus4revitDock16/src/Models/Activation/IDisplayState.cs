namespace Dalsara.plus4revitDock16.Models.Activation
{
    /// <summary>
    /// The view that shows a view model; Exit closes it.
    /// </summary>
    public interface IDisplayState
    {
        void Exit();
    }
}
