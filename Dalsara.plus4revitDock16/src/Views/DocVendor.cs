namespace Dalsara.plus4revitDock16.Views
{
    public enum DocVendor
    {
        AGA
    }
}
