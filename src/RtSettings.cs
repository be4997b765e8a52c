/*
 * Holds runtime settings as a serializable record: profile name, COM port and baudrate, erase
 * address and size, several config integers, the image list, and how flash protection is handled
 * for download and for erase. Copying is deep and comparison is field by field.
 */
using System;

namespace ImageTool
{
    [Serializable()]
    public class RtSettings
    {
        public string Profile { get; set; }

        public string ComPort { get; set; }

        public int Baudrate { get; set; }

        public uint EraseAddr { get; set; }

        public int EraseSizeKB { get; set; }

        /// <summary>
        /// These are the allowed values for the two FlashProtectionProcess properties. As constants
        /// they are static and are never serialized with an instance.
        /// </summary>
        [NonSerialized()]
        public const int FlashProtectionProcessPrompt = 0;
        [NonSerialized()]
        public const int FlashProtectionProcessTry = 1;
        [NonSerialized()]
        public const int FlashProtectionProcessUnlock = 2;
        [NonSerialized()]
        public const int FlashProtectionProcessAbort = 3;

        /// <summary>
        /// This is a public field. The copy constructor copies it deeply, and Equals compares it
        /// entry by entry.
        /// </summary>
        public RtImageInfoList Images;

        public uint ProgramConfig { get; set; }

        public int BootConfig { get; set; }

        public int ExpertMode { get; set; }

        public int ReservedPartitions { get; set; }

        public int FlashProtectionProcessForDownload { get; set; }

        public int FlashProtectionProcessForErase { get; set; }

        /// <summary>
        /// The defaults have no profile or port chosen, both flash-protection choices set to
        /// Prompt, and an empty image list.
        /// </summary>
        public RtSettings()
        {
            this.Profile = null;
            this.ComPort = null;
            this.Baudrate = 150000;
            this.EraseAddr = 0x8000000;
            this.EraseSizeKB = 4;
            this.ProgramConfig = 0;
            this.BootConfig = 0;
            this.ExpertMode = 0;
            this.ReservedPartitions = 4;
            this.FlashProtectionProcessForDownload = FlashProtectionProcessPrompt;
            this.FlashProtectionProcessForErase = FlashProtectionProcessPrompt;

            Images = new RtImageInfoList();
        }

        public RtSettings(RtSettings setting)
        {
            // An empty Profile or ComPort becomes null, so copying settings whose ComPort is ""
            // gives an object that Equals reports as different. setting must not be null.
            this.Profile = string.IsNullOrEmpty(setting.Profile) ? null : string.Copy(setting.Profile);
            this.ComPort = string.IsNullOrEmpty(setting.ComPort) ? null : string.Copy(setting.ComPort);
            this.Baudrate = setting.Baudrate;
            this.EraseAddr = setting.EraseAddr;
            this.EraseSizeKB = setting.EraseSizeKB;
            this.ProgramConfig = setting.ProgramConfig;
            this.BootConfig = setting.BootConfig;
            this.ExpertMode = setting.ExpertMode;
            this.ReservedPartitions = setting.ReservedPartitions;
            this.FlashProtectionProcessForDownload = setting.FlashProtectionProcessForDownload;
            this.FlashProtectionProcessForErase = setting.FlashProtectionProcessForErase;

            // Builds a new list of new entries, so editing the copy's images leaves the original
            // untouched.
            Images = new RtImageInfoList(setting.Images);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (!obj.GetType().Equals(this.GetType()))
                return false;

            RtSettings info = obj as RtSettings;
            if (!string.Equals(info.Profile, this.Profile)
                || !string.Equals(info.ComPort, this.ComPort)
                || info.Baudrate != this.Baudrate
                || info.EraseAddr != this.EraseAddr
                || info.EraseSizeKB != this.EraseSizeKB
                || info.ProgramConfig != this.ProgramConfig
                || info.BootConfig != this.BootConfig
                || info.ExpertMode != this.ExpertMode
                || info.ReservedPartitions != this.ReservedPartitions
                || info.FlashProtectionProcessForDownload != this.FlashProtectionProcessForDownload
                || info.FlashProtectionProcessForErase != this.FlashProtectionProcessForErase
                || !this.Images.Equals(info.Images))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Combines only fields that Equals also checks, so equal settings always hash alike;
            // Images contributes its count.
            return (this.Profile ?? string.Empty).GetHashCode()
                + (this.ComPort ?? string.Empty).GetHashCode()
                + this.BootConfig.GetHashCode()
                + this.Images.GetHashCode();
        }
    }
}
