// Stands in for Microsoft.Xna.Framework.GamerServices (XNA 3.1), which MonoGame lacks.
// Sign-in, marketplace and storage-device selection are services that cannot be had here:
// one local gamer (the OS user) is signed in at PlayerIndex.One, the storage device is this
// machine's disk, and the marketplace answers unpaid (trial) and sells nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        sealed class DoneResult : IAsyncResult
        {
            public object AsyncState { get; set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }

        static bool my_is_trial_mode = true;

        public static bool IsVisible { get { return false; } }

        public static bool SimulateTrialMode { get; set; }

        // Nothing is ever bought: only a caller (a test) sets it otherwise.
        public static bool IsTrialMode
        {
            get { return my_is_trial_mode || SimulateTrialMode; }
            set { my_is_trial_mode = value; }
        }

        /// <summary>
        /// Opens nothing, unlike XNA's Guide, which shows the marketplace.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static void ShowSignIn(int pane_count, bool online_only)
        {
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return BeginShowStorageDeviceSelector(callback, state);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            // Unlike XNA, which shows a device selector and completes later, this completes at
            // once and calls the callback before returning.
            IAsyncResult result = new DoneResult { AsyncState = state };
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            // The result argument is ignored, and each call gives a new device.
            return new StorageDevice();
        }
    }

    public abstract class Gamer
    {
        public string Gamertag { get; protected set; }
        public object Tag { get; set; }

        /// <summary>
        /// There is always exactly one gamer, at PlayerIndex.One and named after the OS user; in
        /// XNA the collection follows real sign-ins.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection(
            new SignedInGamer[] { new SignedInGamer(PlayerIndex.One, Environment.UserName) });
    }

    public sealed class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex index, string gamertag)
        {
            PlayerIndex = index;
            Gamertag = gamertag;
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public GamerPresence Presence { get; } = new GamerPresence();
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }

    public sealed class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers) : base(gamers)
        {
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                    if (gamer.PlayerIndex == index)
                        return gamer;
                return null;
            }
        }
    }

    public sealed class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
        public int PresenceValue { get; set; }
    }

    public sealed class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return true; } }
    }

    public enum GamerPresenceMode
    {
        None,
        AtMenu,
        Loading,
        PausedInCampaign,
        Mission,
        ViewingTitleScreen
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; private set; }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }
}
