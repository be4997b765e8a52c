/*
 * Builds an OTA image from the command line, or starts the window when no arguments are given. For
 * `-g`, it writes a 32-byte header to ota_header.bin in the working directory and copies that
 * header and then the source image into the output file. It then deletes ota_header.bin.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;

namespace ImageTool
{
	static class Program
	{
		[DllImport("kernel32.dll")]
		private static extern bool FreeConsole();

		[STAThread]
		static void Main(string[] args)
		{
			if (args.Length == 0)
			{
				FreeConsole();

				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				Application.Run(new ImageTool());
			}
			else
			{
				for (int i = 0; i < args.Length; i++)
				{
					// Every argument, paths included, is lowercased before matching, so flags are
					// matched case-insensitively.
					args[i] = args[i].ToLower();
				}

				if ((args[0] == "--help") ||  (args[0] == "-h"))
				{
					if (args.Length != 1)
					{
						Console.WriteLine("usage: -help");
					}
					else
					{
						Console.WriteLine("usage:");
						Console.WriteLine("     --genota[-g] \"src_image_path\" [--version[-v] \"ota_version_hex(default 0xFFFFFFFF)\"] [--output[-o] \"ota_image_output_path\"]");
						Console.WriteLine("         E.g. -g \"E:\\image1.bin\" -v \"0x00000002\" -o E:\\ota_image.bin");
					}
					return;
				}

				if (args[0] == "--genota" || args[0] == "-g") {
					string ota_image = "";
					string output = "";
					uint version_hex = 0xFFFFFFFF;
					string ota_image_name = "OTA_All.bin";
					string ota_image_dir = Environment.CurrentDirectory;
					string ota_image_path;

					// Each flag takes the argument after it. When a flag is the last argument,
					// args[i + 1] throws, and the catch prints an error and exits.
					for (int i = 0; i < args.Length; i++)
					{
						if (args[i] == "--genota" || args[i] == "-g")
						{
							try
							{
								ota_image = args[i + 1]; // 获取--genota/-g指定的路径
								if (!File.Exists(ota_image))
								{
									Console.WriteLine("Image to generate OTA is not exists.");
									return;
								}
							}
							catch
							{
								Console.WriteLine("ERROR:image input error");
								return;
							}
							Console.WriteLine("Image: {0}", ota_image);
						}

						if (args[i] == "--version" || args[i] == "-v")
						{
							try
							{
								// With base 16, both "0x00000002" and "00000002" parse as 2.
								// Values above 0xFFFFFFFF or with non-hex characters go to the
								// error branch.
								version_hex = Convert.ToUInt32(args[i + 1], 16); // 获取--version/-v指定的版本号
							}
							catch
							{
								Console.WriteLine("OTA version is not valid.");
								return;
							}
							Console.WriteLine("OTA version:{0}", args[i + 1]);
						}

						if (args[i] == "--output" || args[i] == "-o")
						{
							try
							{
								output = args[i + 1]; // 获取--output/-o 指定的输出路径
							}
							catch
							{
								Console.WriteLine("Err: NOT input valid output image path.");
								return;
							}
							if (output == "")
							{
								Console.WriteLine("OTA image output: {0}", ota_image_name);
							}
							else
							{
								if (output.EndsWith("\\") || output.EndsWith("/")) //路径不能以 \ 或 / 结尾
								{
									Console.WriteLine("Err: output path is invalid.");
									return;
								}
								try
								{
									//从完整的文件路径中获取文件名和目录（不检测路径是否真实存在）
									ota_image_name = Path.GetFileName(output);
									ota_image_dir = Path.GetDirectoryName(output);
								}
								catch
								{
									Console.WriteLine("Err: {0} has invalid char.", output);
									return;
								}

								// A bare file name such as "ota.bin" has an empty directory part,
								// so the image goes to the working directory.
								if (ota_image_dir.Trim() == "")
								{
									ota_image_dir = Environment.CurrentDirectory;
								}

								if (Directory.Exists(ota_image_dir) == false)
								{
									try
									{
										Directory.CreateDirectory(ota_image_dir);
									}
									catch
									{
										Console.WriteLine("Err: Create {0} failed.", ota_image_dir);
										return;
									}
								}
							}
						}
					}

					ota_image_path = Path.Combine(ota_image_dir, ota_image_name);

					Console.WriteLine("Start generate OTA image...");
					// When -g was never given, ota_image stays empty, opening it inside the header
					// step throws, and that step returns false.
					if (generateAmebaDOTAHeader(version_hex, ota_image))
					{
						// 将镜像文件合并为 OTA 镜像固件
						using (var bw = new BinaryWriter(File.Open(ota_image_path, FileMode.Create)))
						{
							combineImage("ota_header.bin", bw);
							combineImage(ota_image, bw);
							bw.Close();
						}
						Console.WriteLine("OTA image is generated successfully, image path:{0}", ota_image_path);
						File.Delete("ota_header.bin");
					}
					else {
						Console.WriteLine("ERROR: generate OTA header failed.");
					}
				}
			}
		}

		/// <summary>
		/// Writes eight little-endian 4-byte fields: version, an s0_valid flag of 1, "OTA" padded
		/// with zero to 4 bytes, a header length of 24, the image checksum, the image size, a
		/// payload length of 32 and a zero checksum field. Any I/O error returns false.
		/// </summary>
		public static bool generateAmebaDOTAHeader(uint version, string image) {
			try {
				int s0_valid_ = 1;
				byte[] signature_ = Encoding.Default.GetBytes("OTA");

				uint hdr_len_ = 24;
				uint payload_len_ = 32;
				uint checksum_ = 0;

				using (var fs = File.Open("ota_header.bin", System.IO.FileMode.Create))
				using (var bw = new BinaryWriter(fs))
				{
					bw.Write(version);
					bw.Write(s0_valid_);
					bw.Write(signature_);
					for (int i = 4 - signature_.Length; i > 0; i--) {
						bw.BaseStream.WriteByte(0x00);
					}

					bw.Write(hdr_len_);

					uint ota_image_chsum = calculateChecksum(image); // 镜像文件检验和
					bw.Write(ota_image_chsum);

					// The cast keeps only the low 32 bits of sizes of 4 GiB or more.
					uint ota_image_size = (uint)new FileInfo(image).Length; // 镜像文件大小
					bw.Write(ota_image_size);
					bw.Write(payload_len_);
					bw.Write(checksum_);
					bw.Close();
				}
				return true;
			}
			catch {
				File.Delete("ota_header.bin");
				Console.WriteLine("ERROR: generate ota_header.bin failed.");
				return false;
			}
		}

		/// <summary>
		/// Appends the whole file to the writer in 1 KiB chunks. A short final read writes only the
		/// bytes actually read.
		/// </summary>
		public static void combineImage(string image_path, BinaryWriter bw) {
			byte[] buf = new byte[1024];
			using (System.IO.Stream s = File.Open(image_path, FileMode.Open, FileAccess.Read)) {
				int r = s.Read(buf, 0, 1024);
				while (r > 0) {
					bw.Write(buf, 0, r);
					r = s.Read(buf, 0, 1024);
				}
				s.Close();
			}
		}
		// 计算文件检验和
		public static uint calculateChecksum(string filepath) {
			// Sums every byte of the file, wrapping modulo 2^32. For example, bytes 01 FF give
			// 0x100.
			uint checksum = 0;
			using (var br = new BinaryReader(File.Open(filepath, FileMode.Open, FileAccess.Read))) {
				while (br.BaseStream.Position != br.BaseStream.Length) {
					checksum += br.ReadByte();
				}
				br.Close();
			}
			return checksum;
		}
	}
}
