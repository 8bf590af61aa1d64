// Stands in for Microsoft.Xna.Framework.Storage (XNA 3.1), which MonoGame lacks.
// The storage device is this machine's disk and is always connected.
using System;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        public bool IsConnected { get { return true; } }
    }

    public static class StorageContainer
    {
        // The folder the game is installed in.
        public static string TitleLocation { get { return AppContext.BaseDirectory; } }
    }

    public class StorageDeviceNotConnectedException : Exception
    {
    }
}
