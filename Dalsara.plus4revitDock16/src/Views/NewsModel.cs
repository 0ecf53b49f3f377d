namespace Dalsara.plus4revitDock16.Views
{
    /// <summary>
    /// The dock's news, held by ApplicationControllers.News.
    /// </summary>
    public class NewsModel
    {
    }
}
