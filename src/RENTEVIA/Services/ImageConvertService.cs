using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calabash.Common;
using RENTEVIA.Abstract;

namespace RENTEVIA.Services
{
    [Inject(LifetimeType.Singleton)]
    internal class ImageConvertService : IImageConvertService
    {
        public async Task<ImageSource> GetImageSourceFromUri(string uri)
        {
            using var client = new HttpClient();
            var bytes = await client.GetByteArrayAsync(uri);
            var image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(bytes);
            image.EndInit();
            // Frozen, so the UI thread can use the image made on this one.
            image.Freeze();
            return image;
        }
    }
}
