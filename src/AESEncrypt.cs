/*
 * Runs AES block and counter-mode encryption over raw byte pointers. Key setup fills an AES_KEY
 * struct held on the caller's stack, and the ECB loop or the CTR routine then receives that struct
 * by pointer. The two wrap methods bundle both steps, so a caller supplies only data, length, raw
 * key bytes and, for CTR, the IV.
 */
using System.Security.Cryptography;

namespace ImageTool
{
    public unsafe partial class AESEncrypt
    { 
     
        public AESEncrypt()
        {
        }

        /// <summary>
        /// The round keys sit in a fixed inline buffer inside the struct, so an AES_KEY can live on
        /// the stack and be passed by address without pinning.
        /// </summary>
        public struct AES_KEY
        {
            public fixed uint rd_key[60];
            public int rounds;
        }

        /// <summary>
        /// Reads four bytes most-significant first, so bytes 01 02 03 04 give 0x01020304. PUTU32
        /// writes them back in the same order.
        /// </summary>
        private  uint GETU32(byte* pt)
        {
            return (((uint)(*pt) << 24) ^ ((uint)*(pt + 1) << 16) ^ ((uint)*(pt + 2) << 8) ^ (uint)*(pt + 3));

        }

        private  void PUTU32(byte* ct, uint st)
        {
            (*(ct)) = (byte)((st) >> 24); (*(ct + 1)) = (byte)((st) >> 16);

            (*(ct + 2)) = (byte)((st) >> 8); (*(ct + 3)) = (byte)(st);
         
        }
        public void memset(byte[] buf, byte val, int size)
        {
            for (int _j = 0; _j < size; _j++)
            {
                buf[_j] = val;
            }
        }
        private string AES_options()
        {
            return "aes(partial)";
        }

        public int AES_set_encrypt_key(byte* userKey, int bits, AES_KEY* key)
        {
            return private_AES_set_encrypt_key(userKey, bits, key);
        }

        private int AES_set_decrypt_key(byte* userKey, int bits, AES_KEY *key)
        {
            return private_AES_set_decrypt_key(userKey, bits, key);
        }
        public void AES_ctr128_encrypt(byte *str_in, byte *str_out, uint length, AES_KEY * key,byte * ivec,byte *ecount_buf ,uint *num)
         {
             Modes.CRYPTO_ctr128_encrypt(str_in, str_out, length, key, ivec, ecount_buf, num, AES_encrypt);
           
         }

       
        private void AES_ecb_encrypt(byte * cin, byte *cout, AES_KEY *key, int enc)
        {
          
            // Only 1 selects encryption; 0 or any other value decrypts.
            if (1 == enc)
                AES_encrypt(cin, cout, key);
            else
                AES_decrypt(cin, cout, key);
         
        }

        public  void AES_ecb_encrypt_round(byte *cin, byte *cout, uint len, AES_KEY *key, int enc)
        {
            // Steps through the data one 16-byte block at a time. For example, len 48 makes three
            // calls at offsets 0, 16 and 32, and len 0 makes none.
            for (var i = 0; i < len; i += 16)
            {
                AES_ecb_encrypt(cin, cout, key, enc);
                cin += 16;
                cout += 16;
            }

        }


       
        public void AES_encrypt_wrap(byte *cin, byte *cout, uint len, byte* userKey)
        {
            AES_KEY key;
            AES_set_encrypt_key(userKey, 128, &key);
            AES_ecb_encrypt_round(cin, cout, len, &key, 1);
  
        }
        public void AES_ctr128_encrypt_wrap(byte *cin, byte *cout, uint len, byte* userKey,byte *ivec)
        {
            AES_KEY key;
            uint num=0;
            byte[] ecount_buf=new byte[16];
                      // Pinning keeps the array from moving while the CTR routine holds its
                      // address. num and this buffer live only for this call, so no partial-block
                      // state carries into the next call.
                      fixed (byte *pecount_buf = &ecount_buf[0])
            {
                memset(ecount_buf, 0, 16);
                AES_set_encrypt_key(userKey, 128, &key);
                AES_ctr128_encrypt(cin, cout, len, &key, ivec, pecount_buf, &num);
            }

        }
    }
}
