namespace Lanvelio.Models.Navigations
{
    /// <summary>
    /// Where a page goes: pushed on the current navigation page, or shown as the detail of the
    /// side-menu shell.
    /// </summary>
    public enum NavigationType
    {
        NavigationPage,
        MasterDetail
    }
}
