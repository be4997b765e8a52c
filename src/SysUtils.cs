/*
 * Provides a millisecond wait and two byte-array helpers that fill or copy a run of bytes in place
 * and return the same array.
 */
using System.Diagnostics;
using System.Threading;

namespace ImageTool
{
	public static class SysUtils
	{
		// 精确的 ms级 延时
		public static void AccurateWait(int millisecs)
		{
			Stopwatch sw = Stopwatch.StartNew();
			// Waits of 100 ms or more sleep until 50 ms remain and then spin on the stopwatch.
			// Shorter waits spin the whole time and keep a CPU core busy.
			if (millisecs >= 100) {
				Thread.Sleep(millisecs - 50);
			}
			while (sw.ElapsedMilliseconds < millisecs) { }
		}

		public static byte[] Memset(byte[] buf, int index, byte c, int num)
		{
			for (int i = 0; i < num; i++) {
				buf[i + index] = c;
			}
			return buf;
		}

		public static byte[] Memcpy(byte[] dest, int destOffset, byte[] src, int srcOffset, int num)
		{
			for (uint i = 0; i < num; i++) {
				dest[i + destOffset] = src[i + srcOffset];
			}
			return dest;
		}
	}
}
