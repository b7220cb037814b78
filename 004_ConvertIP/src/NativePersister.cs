/*
 * Persists one marshalable value of type T as its raw unmanaged byte layout, in a file under a
 * fixed root directory. The constructor fixes the file path and can seed the file with default
 * data, and then Load and Save read or write the whole file. Conversion in both directions goes
 * through a temporary unmanaged buffer whose size comes from Marshal.SizeOf. Both methods report
 * failure by returning false and logging at trace level, so callers never see an exception from
 * them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;

using Microsoft.Extensions.Logging;

namespace ConvertIP
{
    /// <summary>The generic storer to use/extend if a custom setting need to be stored.</summary>
    /// <typeparam name="T">The type of the setting that will be stored.</typeparam>
    public class NativePersister<T> : INativePersister<T>
    {
        /// <summary>
        /// Every persister shares this absolute root; only the filename tells their files apart.
        /// </summary>
        private const string RootDirectory = @"/rw/config/r5/";
        private readonly ILogger logger;

        public NativePersister(ILoggerFactory loggerFactory, string filename, T? defaultData = default)
        {
            logger = loggerFactory.CreateLogger(GetType());

            // CreateDirectory also creates missing parent directories and does nothing if the
            // directory already exists.
            _ = Directory.CreateDirectory(RootDirectory);
            // If filename is itself a rooted path, Path.Combine returns it unchanged and the root
            // is ignored.
            Path = System.IO.Path.Combine(RootDirectory, filename);

            // Seeds the file only when it is missing, so existing data is never overwritten; the
            // Save result is discarded, and a failure appears only in the trace log.
            if (defaultData is not null && !File.Exists(Path))
            {
                _ = Save(defaultData);
            }
        }

        /// <summary>
        /// An object initializer can replace this after the constructor has already seeded the
        /// combined path.
        /// </summary>
        public string Path { get; init; }

        public bool Load([NotNullWhen(true)] out T? data)
        {
            if (!File.Exists(Path))
            {
                logger.LogInformation("Unable to load '{Path}': file does not exist.", Path);
                data = default;
                return false;
            }
            
            try
            {
                // The whole file is read, but conversion uses only as many bytes as the
                // structure's marshaled size.
                byte[] fileContent = File.ReadAllBytes(Path);
                data = GetNativeDataFromBytes(fileContent);

                if (data is not null)
                {
                    logger.LogTrace("Successfully loaded data from {Path}.", Path);
                }
                else
                {
                    logger.LogTrace("Loaded empty data from {Path}.", Path);
                }

                // For a struct T this is true whenever conversion succeeded, because a value type
                // is never null.
                return data is not null;
            }
            catch (Exception e)
            {
                // Catches, for example, a file shorter than the structure size, which makes
                // Marshal.Copy throw; the caller gets false instead.
                logger.LogTrace(e, "Exception while loading data from {Path}.", Path);
                data = default;
                return false;
            }
        }

        public bool Save(T data)
        {
            try
            {
                byte[] fileContent = GetNativeDataBytes(data);
                File.WriteAllBytes(Path, fileContent);

                logger.LogTrace("Successfully wrote data to {Path}.", Path);
                return true;
            }
            catch (Exception e)
            {
                logger.LogTrace(e, "Exception while writing settings to {Path}.", Path);
                return false;
            }
        }

        /// <summary>
        /// Copies the first Marshal.SizeOf bytes into unmanaged memory and marshals them into a T;
        /// for a struct of two ints the size is 8, so bytes past the eighth are ignored and a
        /// shorter array throws.
        /// </summary>
        private static T? GetNativeDataFromBytes(byte[] arr)
        {
            T x = default!;

            int size = Marshal.SizeOf(x);
            IntPtr i = IntPtr.Zero;
            try
            {
                i = Marshal.AllocHGlobal(size);
                Marshal.Copy(arr, 0, i, size);

                x = (T)Marshal.PtrToStructure(i, typeof(T))!;
            }
            finally
            {
                // Also runs when AllocHGlobal threw, since freeing IntPtr.Zero does nothing.
                Marshal.FreeHGlobal(i);
            }

            return x ?? default;
        }

        /// <summary>
        /// Produces exactly the marshaled size in bytes, which GetNativeDataFromBytes expects when
        /// loading.
        /// </summary>
        private static byte[] GetNativeDataBytes(T? nativeStruct)
        {
            int size = Marshal.SizeOf(nativeStruct);
            byte[] arr = new byte[size];

            IntPtr ptr = IntPtr.Zero;
            // For null input the array is returned still zero-filled.
            if (nativeStruct is not null)
            {
                try
                {
                    ptr = Marshal.AllocHGlobal(size);
                    // Passing false leaves the destination block's prior contents alone, since the
                    // freshly allocated block holds no earlier structure to free.
                    Marshal.StructureToPtr(nativeStruct, ptr, false);
                    Marshal.Copy(ptr, arr, 0, size);
                }
                finally
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }

            return arr;
        }
    }
}
