/*
 * Encrypts and decrypts UTF-8 text with AES and exchanges ciphertext as hex strings. Encrypt runs
 * plaintext through a CryptoStream into memory and hex-encodes the result. Decrypt parses the hex
 * back to bytes and runs them through the decryptor the same way. Both call GeneralKeyIv on each
 * use, which rebuilds the key and IV from the Key string. No other state is kept between calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Calabash.Common
{
    /// <summary>
    /// AES对称机密任务,相同的密钥可以得到相同的加密结果,方便于编程人员存储加密结果.不同的密钥可以进行较高级别的数据保护
    /// </summary>
    public class AesCryptoProvider
    {

        /// <summary>
        /// 基础密钥
        /// </summary>
        public string Key { get; }

        public AesCryptoProvider(string key)
        {
            Key = key;
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="val">需要加密的字符串</param>
        /// <returns></returns>
        public string Encrypt(string val)
        {
            // Null or empty input skips AES and returns this empty string.
            var cipherStrHex = string.Empty;
            if (!string.IsNullOrEmpty(val))
            {
                using (var aes = new AesManaged())
                {
                    // 16:密钥字节数组，可以是128 位、192 位或 256 位的密钥(32个byte)
                    // 16:初始化向量(字节),算法的初始化向量（如果需要）(必须16个字节)

                    var cipherStrByte = Encoding.UTF8.GetBytes(val);
                    GeneralKeyIv(Key, out byte[] key, out byte[] iv);
                    aes.Key = key;
                    aes.IV = iv;
                    using (var ms = new MemoryStream())
                    {
                        using (var css = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                        {

                            css.Write(cipherStrByte, 0, cipherStrByte.Length);
                            // FlushFinalBlock writes the padded last block, so ms must be read
                            // after it. For example, 5 UTF-8 bytes pad to one 16-byte block, which
                            // gives 32 hex characters.
                            css.FlushFinalBlock();
                            var cipherByte = ms.ToArray();
                            cipherStrHex = StrToHex(cipherByte);
                        }
                    }
                }
            }

            return cipherStrHex;
        }


        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="val">需要解密的字符串</param>
        /// <returns></returns>
        public string Decrypt(string val)
        {

            // Null or empty input returns an empty string without touching AES.
            if (string.IsNullOrEmpty(val))
            {
                return "";
            }

            using (var aes = new AesManaged())
            {
                // 16:密钥字节数组，可以是128 位、192 位或 256 位的密钥(32个byte)
                // 16:初始化向量(字节),算法的初始化向量（如果需要）(必须16个字节)

                var buffer = HexToStr(val);
                GeneralKeyIv(Key, out byte[] key, out byte[] iv);
                aes.Key = key;
                aes.IV = iv;
                using (var ms = new MemoryStream())
                {
                    using (var css = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        css.Write(buffer, 0, buffer.Length);
                        // Finishing the stream removes the padding. A wrong Key or damaged hex can
                        // make this throw CryptographicException.
                        css.FlushFinalBlock();
                        return Encoding.UTF8.GetString(ms.ToArray());
                    }
                }

            }
        }

        #region 私有方法

        private void GeneralKeyIv(string keyStr, out byte[] key, out byte[] iv)
        {
            var keyByte = Encoding.UTF8.GetBytes(keyStr);
            // SHA-256 yields 32 bytes, giving a 256-bit AES key. MD5 yields 16 bytes, which
            // matches the IV length AES requires.
            key = SHA256.Create().ComputeHash(keyByte);
            iv = MD5.Create().ComputeHash(keyByte);
        }

        /// <summary>
        /// 二进制转16进制
        /// </summary>
        /// <param name="mStr">要转换的二进制数据</param>
        /// <returns></returns>
        private string StrToHex(byte[] mStr)
        {
            // BitConverter gives dashed pairs such as "0A-FF", and removing the dashes leaves
            // "0AFF".
            return BitConverter.ToString(mStr).Replace("-", "");
        }

        /// <summary>
        /// 16进制转二进制
        /// </summary>
        /// <param name="mHex">要转换的16进制数据</param>
        /// <returns></returns>
        private byte[] HexToStr(string mHex)
        {
            // Spaces are removed first, so "0A FF" and "0AFF" parse alike.
            mHex = mHex.Replace(" ", "");
            if (mHex.Length <= 0) return null;
            // Each two hex characters make one byte, so 32 characters give 16 bytes.
            var bytes = new byte[mHex.Length / 2];
            for (var i = 0; i < mHex.Length; i += 2)
            {
                if (!byte.TryParse(mHex.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, null, out bytes[i / 2]))
                {
                    // A pair that isn't valid hex, such as "ZZ", becomes a zero byte instead of
                    // stopping the parse.
                    bytes[i / 2] = 0;
                }
            };
            return bytes;
        }
        #endregion
    }
}
