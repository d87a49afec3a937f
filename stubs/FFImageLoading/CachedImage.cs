// Stand-in for Xamarin.FFImageLoading.Forms (not served here): CachedImage, an Image with Source and Aspect, and its renderer's Init.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
    }
}

namespace FFImageLoading.Forms.Droid
{
    public static class CachedImageRenderer
    {
        public static bool Initialized { get; private set; }

        public static void Init(bool? enableFastRenderer)
        {
            Initialized = true;
        }
    }
}
