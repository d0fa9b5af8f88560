/*
 * Declares whole-buffer encrypt and decrypt operations over byte arrays.
 */
namespace Calabash.DanmuMessage.Serializer
{
    public interface ICryptoTransform
    {
        byte[] Encrypt(byte[] source);

        byte[] Decrypt(byte[] source);
    }
}
