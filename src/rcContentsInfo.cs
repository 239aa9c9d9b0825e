/*
 * Holds one content record: an ID, index, type, size and a 20-byte hash, all zero after
 * construction.
 */
using System;

internal class rcContentsInfo
{
    private UInt32 h_cid;
    private UInt16 h_idx;
    private UInt16 h_type;
    private UInt32 h_size;
    private Byte[] h_hash;

    public rcContentsInfo()
    {
        h_cid = 0;
        h_idx = 0;
        h_type = 0;
        h_size = 0;
        h_hash = new Byte[20];
    }

    public UInt32 cid
    {
        get { return h_cid; }
        set { h_cid = value; }
    }

    public UInt16 idx
    {
        get { return h_idx; }
        set { h_idx = value; }
    }

    public UInt16 type
    {
        get { return h_type; }
        set { h_type = value; }
    }

    public UInt32 size
    {
        get { return h_size; }
        set { h_size = value; }
    }

    //ハッシュ値はコピーを返す
    public Byte[] hash
    {
        get
        {
            // Returns a fresh copy each time, so changing the returned array leaves the stored
            // hash unchanged.
            Byte[] copy = new Byte[20];
            Array.Copy(h_hash, copy, 20);
            return copy;
        }
        set
        {
            // Copies the first 20 bytes of value into the existing buffer; Array.Copy throws on a
            // null value or one shorter than 20 bytes.
            Array.Copy(value, h_hash, 20);
        }
    }
}
