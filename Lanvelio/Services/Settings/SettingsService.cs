namespace Lanvelio.Services.Settings
{
    /// <summary>
    /// Holds no settings yet; the navigation service receives it.
    /// </summary>
    public class SettingsService : ISettingsService
    {
    }
}
