/*
 * Holds one item entry for display: id, name, colors, icon and status flags, marked Serializable.
 * ToBytes packs the id, the ARGB color, the name length, the name in UTF-16 and then, when one is
 * present, the icon as PNG.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace PRISAREN
{
    [Serializable]
    public class ELEMENTS_ITEM
    {
        public int ID;
        public string Name;
        public Color ItemColor;
        public Image ItemIcon;
        public int RefCount;
        public bool bOcupiedID;
        public bool bHasErrors;

        public string CategoryName;
        public Color CategoryColor;

        public bool bCustomItem;

        public byte[] ToBytes()
        {
            using (var stream = new MemoryStream())
            using (var bw = new BinaryWriter(stream))
            {
                bw.Write(ID);
                bw.Write(ItemColor.ToArgb());
                // The length written is in characters, while the name takes two bytes per
                // character, so a reader must double it; a null Name throws here.
                bw.Write(Name.Length);
                bw.Write(Encoding.Unicode.GetBytes(Name));
                // With no icon, the output ends after the name; category fields, the reference
                // count and the flags are never written.
                ItemIcon?.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

    }
}
