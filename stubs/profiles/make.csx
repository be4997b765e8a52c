// Writes the sample device profiles with the program's own JsonUtils (DES-encrypted .rdev files).
// Run from the repository root: csharp -r:src/bin/Release/net48/ImageTool.exe stubs/profiles/make.csx
using ImageTool;

var nor = new PrivevioDeviceProfile();
nor.ChipID = "RTL872XD";
nor.Flash = PrivevioFlashType.NOR;
nor.Floader = "stubs/profiles/floader.bin";
nor.FloaderAddress = 0x00082000;
nor.FloaderBaudrate = 1500000;
nor.LogBaudrate = 115200;
nor.Images.Add(new ImageInfo("boot", 0x08000000, 0x08006000, false, "Boot image"));
nor.Images.Add(new ImageInfo("app", 0x08006000, 0x08106000, false, "Application image"));
JsonUtils.SaveToFile("stubs/profiles/nor.rdev", nor, true);

var nand = new PrivevioDeviceProfile();
nand.ChipID = "NAND-SAMPLE";
nand.Flash = PrivevioFlashType.NAND;
nand.Floader = "stubs/profiles/floader.bin";
nand.FloaderAddress = 0x00082000;
nand.FloaderBaudrate = 1500000;
nand.LogBaudrate = 115200;
nand.Images.Add(new ImageInfo("boot", 0x08000000, 0x08080000, true, "Boot image"));
nand.Images.Add(new ImageInfo("app", 0x08080000, 0x08280000, true, "Application image"));
JsonUtils.SaveToFile("stubs/profiles/nand.rdev", nand, true);
