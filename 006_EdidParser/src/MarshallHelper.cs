using System.Runtime.InteropServices;

namespace EdidParser;

/// <summary>
/// Conversions between raw EDID bytes and the marshalled descriptor structures.
/// </summary>
internal static class MarshallHelper
{
    /// <summary>
    /// Reads a structure from the start of the bytes; bytes past its size are ignored and a
    /// shorter array reads as if padded with zeros.
    /// </summary>
    public static T ByteArrayToStructure<T>(byte[] bytes) where T : struct
    {
        int size = Marshal.SizeOf<T>();
        byte[] buffer = bytes;
        if (bytes.Length < size)
        {
            buffer = new byte[size];
            Array.Copy(bytes, buffer, bytes.Length);
        }

        GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
        try
        {
            return Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
        }
        finally
        {
            handle.Free();
        }
    }

    public static byte[] StructureToByteArray<T>(ref T structure) where T : struct
    {
        byte[] bytes = new byte[Marshal.SizeOf<T>()];
        GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
        try
        {
            Marshal.StructureToPtr(structure, handle.AddrOfPinnedObject(), false);
        }
        finally
        {
            handle.Free();
        }

        return bytes;
    }

    public static T[] SubArray<T>(T[] data, int index, int length)
    {
        T[] result = new T[length];
        Array.Copy(data, index, result, 0, length);
        return result;
    }

    /// <summary>
    /// Every position where candidate occurs in self, in increasing order; empty when none.
    /// </summary>
    public static int[] Locate(this byte[] self, byte[] candidate)
    {
        var positions = new List<int>();
        for (int i = 0; i + candidate.Length <= self.Length; i++)
        {
            if (self.AsSpan(i, candidate.Length).SequenceEqual(candidate))
            {
                positions.Add(i);
            }
        }

        return positions.ToArray();
    }
}
