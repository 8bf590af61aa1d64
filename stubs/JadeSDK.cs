// Stand-in for JadeSDK, the ZalnoVia platform's native file library that 003_Sdk's
// StreamFile, SeekFile and MemoryFile wrap. The native library is outside code that
// cannot be had; this replacement keeps its pointer-based shape and reads real files
// from this machine's disk. Relative names are resolved against the program's folder,
// and backslashes in names are taken as folder separators.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace JadeSDK
{
    /// <summary>A sequential file opened by the platform.</summary>
    public unsafe struct StreamFile
    {
        private IntPtr my_stream;

        /// <summary>Opens a file; returns null when it does not exist.</summary>
        public static StreamFile* Open(string fileName)
        {
            string path = fileName.Replace('\\', '/');
            if (!Path.IsPathRooted(path))
                path = Path.Combine(AppContext.BaseDirectory, path);
            if (!File.Exists(path))
                return null;
            StreamFile* file = (StreamFile*)Marshal.AllocHGlobal(sizeof(MemoryFile));
            file->my_stream = GCHandle.ToIntPtr(GCHandle.Alloc(File.OpenRead(path)));
            return file;
        }

        internal static Stream Stream(StreamFile* file)
        {
            return (Stream)GCHandle.FromIntPtr(file->my_stream).Target;
        }

        public static int Read(StreamFile* file, byte* buffer, int count)
        {
            return Stream(file).Read(new Span<byte>(buffer, count));
        }

        public static long Length(StreamFile* file)
        {
            return Stream(file).Length;
        }

        public static long Tell(StreamFile* file)
        {
            return Stream(file).Position;
        }

        public static void Close(StreamFile* file)
        {
            GCHandle handle = GCHandle.FromIntPtr(file->my_stream);
            ((Stream)handle.Target).Dispose();
            handle.Free();
            Marshal.FreeHGlobal((IntPtr)file);
        }
    }

    /// <summary>A file with random read access.</summary>
    public unsafe struct SeekFile
    {
        public StreamFile File;

        public static long Seek(SeekFile* file, long offset, SeekOrigin origin)
        {
            return StreamFile.Stream(&file->File).Seek(offset, origin);
        }
    }

    /// <summary>A file held in memory.</summary>
    public struct MemoryFile
    {
        public SeekFile File;
    }
}
