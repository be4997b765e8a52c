/*
 * Pairs an image path with an enabled flag as a serializable record, with copying and value
 * equality.
 */
using System;

namespace ImageTool
{
    [Serializable()]
    public class RtImageInfo
    {
        public string ImagePath { get; set; }

        public bool Enabled { get; set; }

        public RtImageInfo()
        {
            ImagePath = "";
            Enabled = false;
        }

        /// <summary>
        /// Copies the fields as they are, keeping null; info must not be null.
        /// </summary>
        public RtImageInfo(RtImageInfo info)
        {
            this.ImagePath = info.ImagePath == null ? null : string.Copy(info.ImagePath);
            this.Enabled = info.Enabled;
        }

        /// <summary>
        /// An empty path is stored as null, so it will not equal the "" that the default
        /// constructor sets.
        /// </summary>
        public RtImageInfo(string imagePath, bool enabled)
        {
            this.ImagePath = string.IsNullOrEmpty(imagePath) ? null : string.Copy(imagePath);
            this.Enabled = enabled;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (!obj.GetType().Equals(this.GetType()))
                return false;

            RtImageInfo info = obj as RtImageInfo;
            if (!string.Equals(info.ImagePath, this.ImagePath)
                || info.Enabled != this.Enabled)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // A null path hashes like an empty one, and both hashed fields are checked by Equals.
            return (this.ImagePath ?? string.Empty).GetHashCode() + this.Enabled.GetHashCode();
        }
    }
}
