/*
 * Declares no members; the locator registers one SettingsService under it.
 */
namespace Lanvelio.Services.Settings
{
    public interface ISettingsService
    {
    }
}
