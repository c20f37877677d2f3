/*
 * Transforms each character by XORing its low byte with the number of characters from that
 * position to the end, and its high byte with the position, then returns the interned result.
 */
using System;

public partial class StringDecoder
{
    public StringDecoder() { }

    public static String Decode(String ss)
    {
        int sLen = ss.Length;
        Char[] rsc = new Char[sLen];

        for (int i = 0; i < sLen; ++i)
        {
            Char c = ss[i];
            Byte inv1 = (Byte)(c ^ (Byte)(sLen - i));
            Byte inv2 = (Byte)((Byte)(c >> 8) ^ (Byte)i);
            rsc[i] = (Char)((inv2 << 8) | inv1);
        }
        return String.Intern(new String(rsc));
    }
}
