/*
 * Asynchronously turns an image URI string into a WPF ImageSource.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Media;

namespace RENTEVIA.Abstract
{
    public interface IImageConvertService
    {
        Task<ImageSource> GetImageSourceFromUri(string uri);
    }
}
