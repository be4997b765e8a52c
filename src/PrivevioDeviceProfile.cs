/*
 * Holds a device profile as a serializable record: chip ID, flash type, capacity flag, the Floader
 * name, address and baudrate, the log baudrate, and the image list. Copying is deep and equality
 * is field by field.
 */
using System;

namespace ImageTool
{
    [Serializable()]
    public class PrivevioDeviceProfile
    {
        public string ChipID { get; set; }

        public PrivevioFlashType Flash { get; set; }
        
        public bool LargeCapacityFlashSupport { get; set; }

        public string Floader { get; set; }
        
        public uint FloaderAddress { get; set; }

        public int FloaderBaudrate { get; set; }

        public int LogBaudrate { get; set; }

        /// <summary>
        /// This is a public field rather than a property; JSON serialization still includes it, and
        /// Equals compares it.
        /// </summary>
        public ImageInfoList Images;

        public PrivevioDeviceProfile()
        {
            Initialize();
        }

        public PrivevioDeviceProfile(PrivevioDeviceProfile profile)
        {
            // A null source yields the same defaults as the parameterless constructor. A null
            // Images yields an empty list, because ImageInfoList's copy skips null.
            if (profile != null)
            {
                // Empty strings stay empty here, unlike in ImageInfo's five-argument constructor.
                this.ChipID = profile.ChipID == null ? null : string.Copy(profile.ChipID);
                this.Flash = profile.Flash;
                this.LargeCapacityFlashSupport = profile.LargeCapacityFlashSupport;
                this.Floader = profile.Floader == null ? null : string.Copy(profile.Floader);
                this.FloaderAddress = profile.FloaderAddress;
                this.FloaderBaudrate = profile.FloaderBaudrate;
                this.LogBaudrate = profile.LogBaudrate;
                Images = new ImageInfoList(profile.Images);
            }
            else
            {
                Initialize();
            }
        }

        /// <summary>
        /// Sets the defaults both constructors share: NOR flash, LargeCapacityFlashSupport on,
        /// empty strings, zero numbers and an empty image list.
        /// </summary>
        private void Initialize()
        {
            this.ChipID = "";
            this.Flash = PrivevioFlashType.NOR;
            this.LargeCapacityFlashSupport = true;
            this.Floader = "";
            this.FloaderAddress = 0;
            this.FloaderBaudrate = 0;
            this.LogBaudrate = 0;

            Images = new ImageInfoList();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (!obj.GetType().Equals(this.GetType()))
                return false;

            PrivevioDeviceProfile profile = obj as PrivevioDeviceProfile;
            // Images are compared entry by entry, in order, through ImageInfoList.Equals.
            if (!string.Equals(profile.ChipID, this.ChipID)
                || !string.Equals(profile.Floader, this.Floader)
                || profile.Flash != this.Flash
                || profile.LargeCapacityFlashSupport != this.LargeCapacityFlashSupport
                || profile.FloaderAddress != this.FloaderAddress
                || profile.FloaderBaudrate != this.FloaderBaudrate
                || profile.LogBaudrate != this.LogBaudrate
                || !this.Images.Equals(profile.Images))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Uses chip ID, flash type and image count, all of which Equals also checks, so equal
            // profiles hash alike.
            return (this.ChipID ?? string.Empty).GetHashCode() + this.Flash.GetHashCode() + this.Images.GetHashCode();
        }
    }
}
