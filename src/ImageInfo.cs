/*
 * Describes one image entry as a serializable record: its name, start and end addresses, a
 * full-erase flag and a description. Copying and equality work by value.
 */
using System;

namespace ImageTool
{
    [Serializable()]
    public class ImageInfo
    {
        public string ImageName { get; set; }

        public uint StartAddress { get; set; }

        public uint EndAddress { get; set; }

        public bool FullErase { get; set; }

        public string Description { get; set; }

        public ImageInfo()
        {
            this.ImageName = "";
            this.StartAddress = 0;
            this.EndAddress = 0;
            this.FullErase = false;
            this.Description = "";
        }

        /// <summary>
        /// Copies every field from info and keeps nulls as nulls; info itself must not be null.
        /// </summary>
        public ImageInfo(ImageInfo info)
        {
            this.ImageName = info.ImageName == null ? null : string.Copy(info.ImageName);
            this.StartAddress = info.StartAddress;
            this.EndAddress = info.EndAddress;
            this.FullErase = info.FullErase;
            this.Description = info.Description == null ? null : string.Copy(info.Description);
        }

        /// <summary>
        /// Unlike the default constructor, this one stores an empty name or description as null.
        /// </summary>
        public ImageInfo(string imageName, uint startAddress, uint endAddress, bool eraseAll, string description)
        {
            this.ImageName = string.IsNullOrEmpty(imageName) ? null : string.Copy(imageName);
            this.StartAddress = startAddress;
            this.EndAddress = endAddress;
            this.FullErase = eraseAll;
            this.Description = string.IsNullOrEmpty(description) ? null : string.Copy(description);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // Requires the exact same runtime type, so a derived instance never equals a base one.
            if (!obj.GetType().Equals(this.GetType()))
                return false;

            ImageInfo info = obj as ImageInfo;
            // string.Equals treats null and empty as different. So an ImageName of "" from the
            // default constructor and the null stored when "" is passed to the five-argument
            // constructor compare unequal.
            if (!string.Equals(info.ImageName, this.ImageName)
                || !string.Equals(info.Description, this.Description)
                || info.StartAddress != this.StartAddress
                || info.EndAddress != this.EndAddress
                || info.FullErase != this.FullErase)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Hashes only fields that Equals also checks, so equal entries always hash alike; a
            // null name hashes like an empty one.
            return (this.ImageName ?? string.Empty).GetHashCode() + this.StartAddress.GetHashCode()
                + this.EndAddress.GetHashCode() + this.FullErase.GetHashCode();
        }
    }
}
