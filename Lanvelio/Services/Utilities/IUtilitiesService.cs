/*
 * Maps an app picture path to the platform's image file name.
 */
namespace Lanvelio.Services.Utilities
{
    public interface IUtilitiesService
    {
        string GetSourceImage(string path);
    }
}
