/*
 * Helpers for packing and unpacking binary buffers: MergeArray joins byte arrays, and each Get
 * method reads one value at a cursor passed by ref, then moves the cursor past the bytes it read,
 * so repeated calls walk a buffer field by field. Numbers are read with BitConverter, so they use
 * the machine's byte order, the same order BitConverter.GetBytes writes.
 */
using System;
using System.Text;

public class Connection
{
    public static byte[] MergeArray(params byte[][] byteArrayArray)
    {
        // Works in two passes: the first adds up the lengths so the output is allocated once, and
        // the second copies each piece at a running offset. Null pieces are skipped, and a call
        // with no pieces returns an empty array.
        int allByteLength = 0;

        foreach (byte[] piece in byteArrayArray) {
            if (piece != null)
            {
                allByteLength += piece.Length;
            }
        }

        byte[] outArray = new byte[allByteLength];
        int copyPos = 0;

        foreach (byte[] piece in byteArrayArray)
        {
            if (piece != null)
            {
                Array.Copy(piece, 0, outArray, copyPos, piece.Length);
                copyPos += piece.Length;
            }
        }

        return outArray;
    }

    public static byte GetByte(byte[] aData, ref int beginIndex)
    {
        byte value = aData[beginIndex];
        beginIndex += 1;
        return value;
    }

    public static short GetShort(byte[] aData, ref int beginIndex)
    {
        short value = BitConverter.ToInt16(aData, beginIndex);
        beginIndex += 2;
        return value;
    }


    public static int GetInt(byte[] aData, ref int beginIndex)
    {
        int value = BitConverter.ToInt32(aData, beginIndex);
        beginIndex += 4;
        return value;
    }


    public static long GetLong(byte[] aData, ref int beginIndex)
    {
        long value = BitConverter.ToInt64(aData, beginIndex);
        beginIndex += 8;
        return value;
    }

    public static double GetDouble(byte[] aData, ref int beginIndex)
    {
        double value = BitConverter.ToDouble(aData, beginIndex);
        beginIndex += 8;
        return value;
    }


    public static string GetString(byte[] aData, ref int beginIndex)
    {
        int length = 0;
        int skip = 0;
        // Counts bytes up to the first 0 or 9; skip then also moves the cursor past that
        // terminator. E.g. bytes 41 42 00 43 with the cursor at 0 give "AB" and leave the cursor
        // at 3. With no terminator, the rest of the buffer is read.
        for (int i = beginIndex; i < aData.Length; i++)
        {
            //EmptyChar
            if (aData[i] == 0 || aData[i] == 9)
            {
                skip = 1;
                break;
            }
            length++;
        }

        string result;
        if (length <= 0)
            result = "";
        else
            result = Encoding.UTF8.GetString(aData, beginIndex, length);
        beginIndex += length + skip;

        return result;
    }

    public static string GetTailString(byte[] aData, ref int beginIndex)
    {
        // The string ends at the 16-bit value stored at offset 3 plus 5. E.g. a stored 20 with the
        // cursor at 10 gives 15 bytes, and the cursor ends at 25.
        int length = (BitConverter.ToInt16(aData, 3) + 5) - beginIndex;
        string result;
        if (length <= 0)
            result = "";
        else
            result = Encoding.UTF8.GetString(aData, beginIndex, length);
        beginIndex += length;

        return result;
    }
}
