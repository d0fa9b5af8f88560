/*
 * Declares internal encrypt and decrypt operations over whole byte arrays.
 */
namespace Calabash.Protocol.Serializer
{
    interface ICryptoTransform
    {
        byte[] Encrypt(byte[] source);
        byte[] Decrypt(byte[] source);
    }
}
