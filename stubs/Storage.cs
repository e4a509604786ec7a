//-----------------------------------------------------------------------------
// Storage.cs
// Stand-in for XNA 4's Microsoft.Xna.Framework.Storage (Xbox storage devices and save
// containers), which MonoGame lacks. Only the members the game calls are here.
// No device is ever selected and no container opened: the game saves through System.IO.
//-----------------------------------------------------------------------------

using System;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// A storage device chosen by the player (never chosen).
    /// </summary>
    public sealed class StorageDevice
    {
    }

    /// <summary>
    /// A save container opened on a StorageDevice (never opened).
    /// </summary>
    public class StorageContainer : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
