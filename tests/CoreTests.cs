/*
 * Covers the program's parts that need no board. It runs Main by reflection with its console
 * output captured, checks the OTA file layout that "-g" writes, and checks AES ECB and CTR against
 * known vectors and across split calls. It also tests EncryptUtils and JsonUtils round trips, the
 * 24-byte ota_header layout, error-code text and port-name parsing. The assembly attribute turns
 * off parallel test runs because these tests, like the harness, change
 * Environment.CurrentDirectory and Console.Out, which are shared by the whole process. The harness
 * also relies on a single shared UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ImageTool.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own empty folder under
    /// /tmp as the current directory. Dispose restores the previous directory before deleting that
    /// folder.
    /// </summary>
    public class CommandLineTests : IDisposable
    {
        private readonly string dir;
        private readonly string oldDir;

        public CommandLineTests()
        {
            oldDir = Environment.CurrentDirectory;
            dir = Path.Combine("/tmp", "imagetool-cli-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldDir;
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Finds the non-public static Main of ImageTool.Program in the program's assembly and runs
        /// it with args. Console.Out is swapped for a StringWriter during the call and restored in
        /// finally, even if Main throws. An exception inside Main reaches the caller wrapped by
        /// Invoke. The return value is everything Main printed.
        /// </summary>
        private static string RunMain(params string[] args)
        {
            MethodInfo main = typeof(ImageTool).Assembly.GetType("ImageTool.Program")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            TextWriter old = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                main.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(old);
            }
            return output.ToString();
        }

        [Fact]
        public void HelpPrintsUsageAndRejectsExtraArguments()
        {
            Assert.Contains("--genota[-g]", RunMain("-h"));
            // Any argument after -h makes Main print only the short usage line instead of the full
            // help.
            Assert.Equal("usage: -help", RunMain("-h", "x").Trim());
        }

        /// <summary>
        /// Checks the file "-g" writes: 32 header bytes, then the image unchanged. The fields are
        /// little-endian uint32 on this host. Offset 0 holds the version from "-v" (2), offset 4
        /// holds 1, and offsets 8–31 follow the ota_header layout tested below: "OTA\0", 24, byte
        /// sum, image length, data offset 32, and 0. For this image the sum is
        /// 0x01+0xFF+0x10+0x20+0x30 = 1+255+16+32+48 = 352 and the length is 5. The output goes to
        /// "out", a folder that does not exist beforehand, and no ota_header.bin may remain in the
        /// working folder.
        /// </summary>
        [Fact]
        public void GenOtaWritesHeaderThenImage()
        {
            byte[] image = { 0x01, 0xFF, 0x10, 0x20, 0x30 };
            File.WriteAllBytes(Path.Combine(dir, "image.bin"), image);

            string output = RunMain("-g", Path.Combine(dir, "image.bin"), "-v", "0x00000002", "-o", Path.Combine(dir, "out", "ota.bin"));

            Assert.Contains("generated successfully", output);
            Assert.False(File.Exists(Path.Combine(dir, "ota_header.bin")));
            byte[] ota = File.ReadAllBytes(Path.Combine(dir, "out", "ota.bin"));
            Assert.Equal(32 + image.Length, ota.Length);
            Assert.Equal(2u, BitConverter.ToUInt32(ota, 0));
            Assert.Equal(1u, BitConverter.ToUInt32(ota, 4));
            Assert.Equal("OTA\0", Encoding.ASCII.GetString(ota, 8, 4));
            Assert.Equal(24u, BitConverter.ToUInt32(ota, 12));
            Assert.Equal((uint)image.Sum(b => b), BitConverter.ToUInt32(ota, 16));
            Assert.Equal((uint)image.Length, BitConverter.ToUInt32(ota, 20));
            Assert.Equal(32u, BitConverter.ToUInt32(ota, 24));
            Assert.Equal(0u, BitConverter.ToUInt32(ota, 28));
            Assert.Equal(image, ota.Skip(32).ToArray());
        }

        /// <summary>
        /// Each bad argument must produce its own message. These are a missing image, a version
        /// that is not a number, an output path that names a folder, "-o" with no value, and "-g"
        /// with no image.
        /// </summary>
        [Fact]
        public void GenOtaRejectsBadArgumentsAndWritesNothing()
        {
            string image = Path.Combine(dir, "image.bin");
            File.WriteAllBytes(image, new byte[] { 1, 2, 3 });

            Assert.Contains("not exists", RunMain("-g", Path.Combine(dir, "missing.bin")));
            Assert.Contains("version is not valid", RunMain("-g", image, "-v", "xyz"));
            Assert.Contains("output path is invalid", RunMain("-g", image, "-o", dir + "/"));
            Assert.Contains("NOT input valid output", RunMain("-g", image, "-o"));
            Assert.Contains("image input error", RunMain("-g"));

            // Only image.bin may remain, so none of the five failing runs left a file or folder
            // behind.
            Assert.Equal(new[] { image }, Directory.GetFileSystemEntries(dir));
        }
    }

    /// <summary>
    /// Marked unsafe because the AES and Modes methods take byte pointers. Arrays are pinned with
    /// fixed for as long as those pointers are used.
    /// </summary>
    public unsafe class AesTests
    {
        /// <summary>
        /// Turns two hex digits into one byte, so "0a0b" gives {0x0A, 0x0B}. An odd trailing digit
        /// is dropped by the integer division.
        /// </summary>
        private static byte[] Hex(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        [Fact]
        public void EcbGivesFips197ResultAndDecryptsBack()
        {
            byte[] key = Hex("000102030405060708090a0b0c0d0e0f");
            byte[] plain = Hex("00112233445566778899aabbccddeeff");
            byte[] cipher = new byte[16];
            byte[] back = new byte[16];
            AESEncrypt aes = new AESEncrypt();

            fixed (byte* pk = key, pp = plain, pc = cipher, pb = back)
            {
                aes.AES_encrypt_wrap(pp, pc, 16, pk);
                AESEncrypt.AES_KEY k;
                aes.AES_set_encrypt_key(pk, 128, &k);
                aes.AES_ecb_encrypt_round(pc, pb, 16, &k, 0);
            }

            Assert.Equal(Hex("69c4e0d86a7b0430d8cdb78070b4c55a"), cipher);
            Assert.Equal(plain, back);
        }

        [Fact]
        public void CtrGivesSp80038aResult()
        {
            byte[] key = Hex("2b7e151628aed2a6abf7158809cf4f3c");
            byte[] iv = Hex("f0f1f2f3f4f5f6f7f8f9fafbfcfdfeff");
            byte[] plain = Hex("6bc1bee22e409f96e93d7e117393172aae2d8a571e03ac9c9eb76fac45af8e51");
            byte[] cipher = new byte[32];

            fixed (byte* pk = key, pi = iv, pp = plain, pc = cipher)
            {
                new AESEncrypt().AES_ctr128_encrypt_wrap(pp, pc, 32, pk, pi);
            }

            Assert.Equal(Hex("874d6191b620e3261bef6864990db6ce9806f66b7970fdff8617187bb9fffdff"), cipher);
        }

        /// <summary>
        /// Encrypts 53 bytes (three full blocks and 5 bytes) in one call and again in pieces of 5,
        /// 29 and 19. num is the offset into the current keystream block. After 5 bytes it is 5;
        /// after 34 bytes it is 34 mod 16 = 2; at the end it is 53 mod 16 = 5, the same as the
        /// single call. Equal counters and output show that the unused keystream in ecount carries
        /// over between calls.
        /// </summary>
        [Fact]
        public void CtrCarriesKeystreamAcrossCalls()
        {
            byte[] key = Hex("2b7e151628aed2a6abf7158809cf4f3c");
            byte[] plain = Enumerable.Range(0, 53).Select(i => (byte)(i * 7)).ToArray();
            byte[] whole = new byte[53];
            byte[] pieces = new byte[53];
            AESEncrypt aes = new AESEncrypt();

            fixed (byte* pk = key, pp = plain, pw = whole, pq = pieces)
            {
                AESEncrypt.AES_KEY k;
                aes.AES_set_encrypt_key(pk, 128, &k);

                byte[] iv1 = new byte[16], ecount1 = new byte[16];
                byte[] iv2 = new byte[16], ecount2 = new byte[16];
                uint num1 = 0, num2 = 0;
                fixed (byte* i1 = iv1, e1 = ecount1, i2 = iv2, e2 = ecount2)
                {
                    aes.AES_ctr128_encrypt(pp, pw, 53, &k, i1, e1, &num1);

                    aes.AES_ctr128_encrypt(pp, pq, 5, &k, i2, e2, &num2);
                    Assert.Equal(5u, num2);
                    aes.AES_ctr128_encrypt(pp + 5, pq + 5, 29, &k, i2, e2, &num2);
                    Assert.Equal(2u, num2);
                    aes.AES_ctr128_encrypt(pp + 34, pq + 34, 19, &k, i2, e2, &num2);
                }
                Assert.Equal(num1, num2);
                Assert.Equal(iv1, iv2);

                // The ctr32 variant over the same pieces, with a block function that runs the counter's low 32 bits.
                Modes.ctr128_f blocks = (input, output, count, schedule, ivec) =>
                {
                    byte[] counter = new byte[16], stream = new byte[16];
                    fixed (byte* c = counter, s = stream)
                    {
                        for (int i = 0; i < 16; i++) c[i] = ivec[i];
                        for (uint b = 0; b < count; b++)
                        {
                            aes.AES_ecb_encrypt_round(c, s, 16, (AESEncrypt.AES_KEY*)schedule, 1);
                            for (int i = 0; i < 16; i++) output[b * 16 + i] = (byte)(input[b * 16 + i] ^ s[i]);
                            // Carry stays within these four bytes: 00 00 00 FF becomes 00 00 01
                            // 00, and FF FF FF FF wraps to 00 00 00 00 in unchecked uint
                            // arithmetic without touching byte 11.
                            uint low = ((uint)c[12] << 24 | (uint)c[13] << 16 | (uint)c[14] << 8 | c[15]) + 1;
                            c[12] = (byte)(low >> 24); c[13] = (byte)(low >> 16); c[14] = (byte)(low >> 8); c[15] = (byte)low;
                        }
                    }
                };
                byte[] iv3 = new byte[16], ecount3 = new byte[16], ctr32 = new byte[53];
                uint num3 = 0;
                fixed (byte* i3 = iv3, e3 = ecount3, p3 = ctr32)
                {
                    Modes.CRYPTO_ctr128_encrypt_ctr32(pp, p3, 5, &k, i3, e3, &num3, blocks);
                    Modes.CRYPTO_ctr128_encrypt_ctr32(pp + 5, p3 + 5, 29, &k, i3, e3, &num3, blocks);
                    Modes.CRYPTO_ctr128_encrypt_ctr32(pp + 34, p3 + 34, 19, &k, i3, e3, &num3, blocks);
                }
                // The ctr32 path over the same three pieces, starting from its own zero counter
                // and zero num, must give the same bytes as the single CTR call.
                Assert.Equal(whole, ctr32);
            }

            Assert.Equal(whole, pieces);
        }
    }

    public class UtilsTests : IDisposable
    {
        /// <summary>
        /// A fresh folder under the system temp path for each test instance, removed with its
        /// contents in Dispose.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "imagetool-utils-" + Guid.NewGuid().ToString("N"));

        public UtilsTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void EncryptUtilsRoundTripsBytesAndStrings()
        {
            byte[] data = Enumerable.Range(0, 16).Select(i => (byte)(i + 1)).ToArray();
            // The byte round trip must change the data and then restore it with the same key. The
            // string form must also hide the JSON text.
            byte[] encrypted = EncryptUtils.Encrypt(data, 0x574C414E);

            Assert.NotEqual(data, encrypted);
            Assert.Equal(data, EncryptUtils.Decrypt(encrypted, 0x574C414E));

            string text = EncryptUtils.Encrypt("{\"ChipID\":\"RTL872XD\"}", 0x12345678);
            Assert.DoesNotContain("ChipID", text);
            Assert.Equal("{\"ChipID\":\"RTL872XD\"}", EncryptUtils.Decrypt(text, 0x12345678));

            // A key whose hex text is shorter than eight digits.
            Assert.Equal(data, EncryptUtils.Decrypt(EncryptUtils.Encrypt(data, 0x1234), 0x1234));
            Assert.Equal("RTL872XD", EncryptUtils.Decrypt(EncryptUtils.Encrypt("RTL872XD", 0x1234), 0x1234));
        }

        /// <summary>
        /// One fully set ImageInfo and one default one check that both survive. The
        /// copy-constructor assertion shows the profile compares by value, which the load
        /// assertions below rely on.
        /// </summary>
        [Fact]
        public void JsonUtilsRoundTripsPlainAndEncryptedFiles()
        {
            PrivevioDeviceProfile profile = new PrivevioDeviceProfile();
            profile.ChipID = "RTL872XD";
            profile.Flash = PrivevioFlashType.NAND;
            profile.FloaderBaudrate = 1500000;
            profile.Floader = "floader.bin";
            profile.Images.Add(new ImageInfo("boot", 0x08000000, 0x08020000, true, "boot image"));
            profile.Images.Add(new ImageInfo());
            Assert.Equal(profile, new PrivevioDeviceProfile(profile));

            string plain = Path.Combine(dir, "plain.json");
            string encrypted = Path.Combine(dir, "sub", "profile.rdev");
            JsonUtils.SaveToFile(plain, profile, false);
            // The encrypted file goes into "sub", which does not exist yet, so SaveToFile must
            // create the folder.
            JsonUtils.SaveToFile(encrypted, profile, true);

            Assert.Contains("RTL872XD", File.ReadAllText(plain));
            Assert.DoesNotContain("RTL872XD", File.ReadAllText(encrypted));
            Assert.Equal(profile, JsonUtils.LoadFromFile(plain, typeof(PrivevioDeviceProfile), false));
            Assert.Equal(profile, JsonUtils.LoadFromFile(encrypted, typeof(PrivevioDeviceProfile), true));
            // Loading a file that does not exist gives null rather than an exception.
            Assert.Null(JsonUtils.LoadFromFile(Path.Combine(dir, "none.rdev"), typeof(PrivevioDeviceProfile), true));
        }

        [Fact]
        public void OtaHeaderStoresLabelPaddedAndFields()
        {
            ota_header header = new ota_header(Encoding.ASCII.GetBytes("OTA"), 0x1234, 0x08006000, 0xABCD);
            header.Offset = 0x20;
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter bw = new BinaryWriter(stream))
            {
                header.store_to_file(bw);
            }
            byte[] bytes = stream.ToArray();

            // 24 bytes: the 3-byte label padded with one zero to 4 bytes, then five uint32 values.
            // In this order they are 24, the last constructor argument, the second argument,
            // Offset, and the third argument.
            Assert.Equal(24, bytes.Length);
            Assert.Equal("OTA\0", Encoding.ASCII.GetString(bytes, 0, 4));
            Assert.Equal(new uint[] { 24, 0xABCD, 0x1234, 0x20, 0x08006000 },
                Enumerable.Range(0, 5).Select(i => BitConverter.ToUInt32(bytes, 4 + i * 4)).ToArray());
        }

        [Fact]
        public void ErrorTextNamesKnownAndUnknownCodes()
        {
            // Known codes give their text followed by the code in hex in parentheses. An unknown
            // code like 0x77 gives "Unknown error" in the same form.
            Assert.Equal("Operation cancelled(0x130)", UErrno.GetErrorText(UErrno.SYS_CANCEL));
            Assert.Equal("NAND bad block(0x25)", UErrno.GetErrorText(ErrorCode.CODE_FLASH_WARN_BAD_BLOCK));
            Assert.Equal("Unknown error(0x77)", UErrno.GetErrorText(0x77));
        }

        [Fact]
        public void SerialPortNameComesFromPortInfo()
        {
            // The name is taken from inside the parentheses. Text without them, or null, gives
            // null.
            Assert.Equal("COM3", HwInfoUtils.GetSerialPortName("USB Serial (COM3)"));
            Assert.Null(HwInfoUtils.GetSerialPortName("USB Serial"));
            Assert.Null(HwInfoUtils.GetSerialPortName(null));
        }
    }
}
