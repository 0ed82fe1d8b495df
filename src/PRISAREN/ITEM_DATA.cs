/*
 * Plain value holder for four fields, one of them a raw octet byte array.
 */
namespace PRISAREN
{
    public struct ITEM_DATA
    {
        public int max_count;
        public int proc_type;
        public int mask;
        public byte[] octet;
    }
}
