/*
 * Declares the internal class AboutController, which has no members.
 */
namespace Dalsara.plus4revitDock16.Controllers
{
    class AboutController
    {
    }
}
