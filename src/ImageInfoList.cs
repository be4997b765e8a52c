/*
 * Holds a list of ImageInfo entries. Its copy constructor and AddRange copy each entry, and its
 * equality compares the entries in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ImageTool
{
    [Serializable()]
    public class ImageInfoList:List<ImageInfo>
    {

        public ImageInfoList()
        {

        }

        public ImageInfoList(ImageInfoList list)
        {
            this.Clear();
            this.AddRange(list);
        }

        /// <summary>
        /// This overload is chosen over List.AddRange for ImageInfoList arguments and adds a new
        /// ImageInfo for each entry, so the two lists share no objects. A null or empty list adds
        /// nothing.
        /// </summary>
        public void AddRange(ImageInfoList list)
        {
            if (list != null && list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    Add(new ImageInfo(list[i]));
                }
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (!obj.GetType().Equals(this.GetType()))
                return false;

            ImageInfoList imageInfoList = obj as ImageInfoList;
            if (imageInfoList.Count != this.Count)
                return false;
            for (int i = 0; i < this.Count; i++)
            {
                if (!this[i].Equals(imageInfoList[i]))
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Using the count alone keeps hashes consistent with Equals, since equal lists always
            // have equal counts.
            return this.Count;
        }
    }
}
