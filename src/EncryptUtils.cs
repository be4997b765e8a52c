/*
 * Encrypts and decrypts data with DES, deriving the 8-byte key from an integer and using a fixed
 * IV. The byte-array pair streams data through a CryptoStream in 8192-byte chunks with zero
 * padding. The string pair uses the provider's default padding and carries the ciphertext as
 * Base64. Because their padding differs, the two pairs are not interchangeable.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace ImageTool
{
  public class EncryptUtils
    {
      /// <summary>
      /// All four methods share this IV, so decryption works only with the same IV that was used to
      /// encrypt.
      /// </summary>
      private static byte[] DesIV = new byte[] { 0x40, 0x52, 0x65, 0x61, 0x6C, 0x73, 0x69, 0x6C };
      private const int BufferLength = 8192;

      /// <summary>
      /// DES Encrypt for Binary File
      /// </summary>
      public static byte[] Encrypt(byte[] src, int key)
      {
          // The key is formatted as eight uppercase hex digits whose UTF-8 bytes form the 8-byte
          // DES key; for example, 0x1A2B becomes the text 00001A2B.
          string strkey = key.ToString("X8");
          byte[] des_key = Encoding.UTF8.GetBytes(strkey);

          MemoryStream srcStream = new MemoryStream(src);
          MemoryStream decStream = new MemoryStream();
          decStream.SetLength(srcStream.Length);

          byte[] buffer = new byte[BufferLength];
          long index = 0;
          long length = srcStream.Length;
          int n;

          DES des = new DESCryptoServiceProvider();
          // Zero padding rounds the output up to a multiple of 8, so 10 input bytes give 16.
          // Decrypt keeps those pad bytes, so decrypted data can end in extra zeros.
          des.Padding = PaddingMode.Zeros;
          CryptoStream cs = new CryptoStream(decStream, des.CreateEncryptor(des_key, DesIV), CryptoStreamMode.Write);

          while (index < length)
          {
              n = srcStream.Read(buffer, 0, buffer.Length);
              cs.Write(buffer, 0, n);
              index += n;
          }

          // Closing the CryptoStream flushes the final padded block, and ToArray still works on
          // the closed MemoryStream.
          cs.Close();
          decStream.Close();
          srcStream.Close();

          return decStream.ToArray();
      }

      /// <summary>
      /// DES Decrypt for Binary File
      /// </summary>
      public static byte[] Decrypt(byte[] src, int key)
      {
          string strkey = key.ToString("X8");
          byte[] des_key = Encoding.UTF8.GetBytes(strkey);

          MemoryStream srcStream = new MemoryStream(src);
          MemoryStream decStream = new MemoryStream();
          decStream.SetLength(srcStream.Length);

          byte[] buffer = new byte[BufferLength];
          long index = 0;
          long length = srcStream.Length;
          int n;

          DES des = new DESCryptoServiceProvider();
          des.Padding = PaddingMode.Zeros;
          CryptoStream cs = new CryptoStream(decStream, des.CreateDecryptor(des_key, DesIV), CryptoStreamMode.Write);

          while (index < length)
          {
              n = srcStream.Read(buffer, 0, buffer.Length);
              cs.Write(buffer, 0, n);
              index += n;
          }

          cs.Close();
          decStream.Close();
          srcStream.Close();

          return decStream.ToArray();
      }


    public static string Encrypt(string val, int key)
        {
            // Null or empty input returns null rather than an empty ciphertext.
            if (string.IsNullOrEmpty(val))
                return null;
            string output = null;

            string strkey = key.ToString("X8");
            byte[] des_key = Encoding.UTF8.GetBytes(strkey);

            using (DESCryptoServiceProvider provider = new DESCryptoServiceProvider())
            {
                byte[] src = Encoding.UTF8.GetBytes(val);
                provider.Key = des_key;
                provider.IV = DesIV;
                using (MemoryStream stream = new MemoryStream())
                using (CryptoStream cs = new CryptoStream(stream, provider.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    // FlushFinalBlock adds the padding before the buffer is read; for example, 3
                    // UTF-8 bytes pad to one 8-byte block, which becomes 12 Base64 characters.
                    cs.Write(src, 0, src.Length);
                    cs.FlushFinalBlock();
                    output = Convert.ToBase64String(stream.ToArray());
                }
            }

            return output;
        }

        public static string Decrypt(string val, int key)
        {
            if (string.IsNullOrEmpty(val))
                return null;
            string output = null;

            string strkey = key.ToString("X8");
            byte[] des_key = Encoding.UTF8.GetBytes(strkey);
            using (DESCryptoServiceProvider provider = new DESCryptoServiceProvider())
            {
                // The input must be Base64 text produced by the string Encrypt with the same key;
                // any other text throws in the Base64 decode.
                byte[] src = Convert.FromBase64String(val);
                provider.Key = des_key;
                provider.IV = DesIV;
                using (MemoryStream stream = new MemoryStream())
                using (CryptoStream cs = new CryptoStream(stream, provider.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(src, 0, src.Length);
                    cs.FlushFinalBlock();
                    output = Encoding.UTF8.GetString(stream.ToArray());
                }
            }

            return output;
        }
    }
}
