/*
 * Keeps the raw key bytes and a round count in an AES_KEY, then runs exactly one 16-byte block
 * through the framework's Aes in ECB mode with no padding. A key must be set up before any block
 * call, because AES_block works out the key length from rounds alone. Decryption uses the same key
 * setup as encryption, since the framework builds its own decryption schedule.
 */
using System.Security.Cryptography;

namespace ImageTool
{
    // The AES block cipher behind AESEncrypt: the key schedule keeps the user key in rd_key and
    // each block is handed to the framework's AES.
    public unsafe partial class AESEncrypt
    {
        private int private_AES_set_encrypt_key(byte* userKey, int bits, AES_KEY* key)
        {
            // Null pointers return -1, an unsupported key size returns -2, and success returns 0.
            if (userKey == null || key == null)
                return -1;
            if (bits != 128 && bits != 192 && bits != 256)
                return -2;

            byte* rk = (byte*)key->rd_key;
            for (int i = 0; i < bits / 8; i++)
            {
                rk[i] = userKey[i];
            }
            // 128 bits gives 10 rounds, 192 gives 12 and 256 gives 14.
            key->rounds = bits / 32 + 6;
            return 0;
        }

        private int private_AES_set_decrypt_key(byte* userKey, int bits, AES_KEY* key)
        {
            return private_AES_set_encrypt_key(userKey, bits, key);
        }

        private void AES_encrypt(byte* cin, byte* cout, void* key)
        {
            AES_block(cin, cout, (AES_KEY*)key, true);
        }

        private void AES_decrypt(byte* cin, byte* cout, AES_KEY* key)
        {
            AES_block(cin, cout, key, false);
        }

        private void AES_block(byte* cin, byte* cout, AES_KEY* key, bool enc)
        {
            // This reverses the rounds formula: 10 rounds gives 16 key bytes, and 14 rounds gives
            // 32.
            byte[] userKey = new byte[(key->rounds - 6) * 4];
            byte[] block = new byte[16];
            byte* rk = (byte*)key->rd_key;
            for (int i = 0; i < userKey.Length; i++)
            {
                userKey[i] = rk[i];
            }
            // The block goes through managed arrays in both directions, so cin and cout may point
            // to the same 16 bytes.
            for (int i = 0; i < 16; i++)
            {
                block[i] = cin[i];
            }

            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                using (ICryptoTransform transform = enc ? aes.CreateEncryptor(userKey, null) : aes.CreateDecryptor(userKey, null))
                {
                    transform.TransformBlock(block, 0, 16, block, 0);
                }
            }

            for (int i = 0; i < 16; i++)
            {
                cout[i] = block[i];
            }
        }
    }
}
