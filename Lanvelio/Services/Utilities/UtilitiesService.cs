using System.IO;
using Xamarin.Forms;

namespace Lanvelio.Services.Utilities
{
    public class UtilitiesService : IUtilitiesService
    {
        /// <summary>
        /// Picture paths are written "Folder/Name.png". Android drawables and iOS resources are
        /// flat and Android's are lower case, so there only the lower-case file name is kept.
        /// </summary>
        public string GetSourceImage(string path)
        {
            if (Device.RuntimePlatform == Device.UWP)
                return path;

            return Path.GetFileName(path).ToLowerInvariant();
        }
    }
}
