/*
 * Recovers a string by XORing each character's low byte with length minus index and its high byte
 * with the index, then interning the result.
 */
using System.IO.Compression;

public partial class StringDecoder
{
    public static string DecodeString(string s)
    {
        int l = s.Length;
        char[] c = new char[l];
        for (int i = 0; i < l; i++)
        {
            char x = s[i];
            byte xl = (byte)(x ^ (l - i));
            byte xh = (byte)((x >> 8) ^ i);
            c[i] = (char)(xh << 8 | xl);
        }
        return string.Intern(new string(c));
    }
}
