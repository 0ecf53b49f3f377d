// Stand-in for GongSolutions.Wpf.DragDrop's DefaultDropHandler; the callers only create one.
namespace GongSolutions.Wpf.DragDrop
{
    public class DefaultDropHandler
    {
    }
}
