/*
 * Outcome codes for the uninstall steps, which return Completed or Failed.
 */
namespace Tallenex.Dock.AppRemover.Model
{
    public enum InstallResult
    {
        Undefined,
        Completed,
        Failed,
        Canceled
    }
}
