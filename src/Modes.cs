/*
 * Implements the counter (CTR) mode of a 128-bit block cipher over raw pointers, with the block
 * function passed in as a delegate. Each call takes a 16-byte counter block `ivec`, a 16-byte
 * keystream buffer `ecount_buf` and the offset `*num` of the next unused keystream byte. All three
 * are updated, so a stream can be processed across several calls.
 */
using System;
using System.Runtime.InteropServices;

namespace ImageTool
{
	public class Modes
	{
		[StructLayout(LayoutKind.Explicit, Size = 8)]
		private struct Is_Endian
		{
			[FieldOffset(0)]
			public long one;
			[FieldOffset(0)]
			public Byte little;
		}

		private static unsafe uint GETU32(byte* pt)
		{
			return ((uint)pt[0] << 24) ^
						((uint)pt[1] << 16) ^
						((uint)pt[2] << 8) ^
						((uint)pt[3]);
		}

		private static unsafe void PUTU32(byte* ct, uint st)
		{
			ct[0] = (byte)(st >> 24);
			ct[1] = (byte)(st >> 16);
			ct[2] = (byte)(st >> 8);
			ct[3] = (byte)(st);
		}
		private static unsafe void memset(byte* buf, byte val, int size)
		{
			for (int i = 0; i < size; ++i)
				buf[i] = val;
		}

		/// <summary>
		/// Increments the 16-byte counter. The byte-wise ctr128_inc is used when `little` is 1 or
		/// the pointer is not 4-byte aligned; the word loop carries from the last word towards the
		/// first.
		/// </summary>
		private static unsafe void ctr128_inc_aligned(byte* counter)
		{
			/*default is little endian*/
			Is_Endian endian = new Is_Endian();
			endian.little = 1;

			if (endian.little == 1 ||
				(uint)counter % 4 != 0) {
				ctr128_inc(counter);
				return;
			}
			uint* ice = (uint*)counter; //ice is address of first element in counter
			uint incr = 1;
			uint n = 4;
			uint temp, temp1;
			do {
				--n;
				ice[n] = temp1 = (temp = ice[n] + incr);
				incr = (temp - incr) ^ temp1;
				incr >>= 31;
			} while (n > 0);
		}

		/// <summary>
		/// Adds 1 to the counter read as a 128-bit big-endian number. For example, ... 00 FF
		/// becomes ... 01 00, and all FF bytes wrap to all zero.
		/// </summary>
		private static unsafe void ctr128_inc(byte* counter)
		{
			uint n = 16;
			uint c = 1;
			byte temp;
			do {
				--n;
				temp = counter[n];
				c += temp;
				counter[n] = (byte)c;
				c >>= 8;
			} while (n > 0);
		}

		/// <summary>
		/// Does the same big-endian increment over only the first 12 bytes. This carries a wrap of
		/// the low 32-bit counter into the upper 96 bits.
		/// </summary>
		private static unsafe void ctr96_inc(byte* counter)
		{
			uint n = 12;
			uint c = 1;
			byte temp;

			do {
				--n;
				temp = counter[n];
				c += temp;
				counter[n] = (byte)c;
				c >>= 8;
			} while (n > 0);
		}

		public unsafe delegate void block128_f(byte* str_in, byte* str_out, void* key);
		public static unsafe void CRYPTO_ctr128_encrypt(Byte* str_in, Byte* str_out, uint len,
				void* key, byte* ivec, byte* ecount_buf, uint* num,
				block128_f block)
		{
			// Uses up keystream left over from the previous call first. With num = 14 and len =
			// 20, two bytes come from ecount_buf[14..15], n wraps to 0, and the remaining 18 bytes
			// are one full block plus a 2-byte tail, so num ends at 2.
			uint n = *num;
			while (n != 0 && (len != 0)) {
				*(str_out++) = (byte)(*(str_in++) ^ ecount_buf[n]);
				--len;
				n = (n + 1) % 16;
			}

			while (len >= 16) {
				block(ivec, ecount_buf, key);
				ctr128_inc_aligned(ivec);
				n = 0;
				for (; n < 16; n += 4) {
					*(uint*)(str_out + n) = *(uint*)(str_in + n) ^ *(uint*)(ecount_buf + n);
				}
				len -= 16;
				str_out += 16;
				str_in += 16;
				n = 0;
			}
			// A partial tail makes a fresh keystream block and advances the counter. The unused
			// bytes stay in ecount_buf, and their offset is returned through *num.
			if (len != 0) {
				block(ivec, ecount_buf, key);
				ctr128_inc_aligned(ivec);

				while (len-- != 0) {
					str_out[n] = (byte)(str_in[n] ^ ecount_buf[n]);
					++n;
				}
			}
			*num = n;
			return;
		}

		public unsafe delegate void ctr128_f(byte* str_in, byte* str_out,
							uint blocks, void* key, byte* ivec);

		public static unsafe void CRYPTO_ctr128_encrypt_ctr32(Byte* str_in, Byte* str_out,
		   uint len, void* key, byte* ivec, byte* ecount_buf, uint* num, ctr128_f func)
		{
			uint n = *num;
			while (n != 0 && len != 0) {
				*(str_out++) = (byte)(*(str_in++) ^ ecount_buf[n]);
				--len;
				n = (n + 1) % 16;
			}

			// Only the last four bytes of ivec, read big-endian, count blocks here. `func` is
			// expected to process `blocks` blocks starting from ivec's current value.
			uint ctr32 = GETU32(ivec + 12);
			while (len >= 16) {
				uint blocks = len / 16;

				//we overflow
				ctr32 += blocks;
				// Limits the batch so the 32-bit counter wraps exactly at its end. For example,
				// ctr32 = 0xFFFFFFFE with 5 blocks gives 3, which is less than 5, so only 2 blocks
				// run, ctr32 becomes 0 and ctr96_inc carries into the upper bytes. The remaining 3
				// blocks run on the next pass.
				if (ctr32 < blocks) {
					blocks -= ctr32;
					ctr32 = 0;
				}

				func(str_in, str_out, blocks, key, ivec);

				PUTU32(ivec + 12, ctr32);
				if (ctr32 == 0) {
					ctr96_inc(ivec);
				}
				blocks *= 16;
				len -= blocks;
				str_out = str_out + blocks;
				str_in = str_in + blocks;
			}
			if (len != 0) {
				// Encrypts the counter block into ecount_buf to make one block of keystream for
				// the tail: func XORs its input with the keystream, so ecount_buf is cleared
				// first. n is always 0 here, because the first loop only stops early when len
				// reaches 0.
				memset(ecount_buf, 0, 16);
				func(ecount_buf, ecount_buf, 1, key, ivec);
				++ctr32;
				PUTU32(ivec + 12, ctr32);
				if (ctr32 == 0) {
					ctr96_inc(ivec);
				}
				while (len-- != 0) {
					str_out[n] = (byte)(str_in[n] ^ ecount_buf[n]);
					++n;
				}
			}
			*num = n;
		}

		public unsafe delegate void cbc128_f(Byte* str_in, Byte* str_out, uint len,
		   void* key, Byte* ivec, int enc);

		public unsafe delegate void ccm128_f(Byte* str_in, Byte* str_out,
							uint blocks, void* key, Byte* ivec, Byte* cmac);
	}
}
