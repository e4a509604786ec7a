//-----------------------------------------------------------------------------
// GamerServices.cs
// Stand-in for XNA 4's Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in and the
// Guide overlay), which MonoGame lacks. Only the members the game calls are here.
// Nobody is ever signed in: SignedInGamers is always empty, SignedIn/SignedOut never fire,
// and the Guide never shows anything, so the game's own fallbacks ("User" profile) run.
//-----------------------------------------------------------------------------

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A gamer profile signed in on this machine (never created: nobody signs in).
    /// </summary>
    public class SignedInGamer
    {
        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public string Gamertag { get; private set; }
        public string DisplayName { get; private set; }
        public PlayerIndex PlayerIndex { get; private set; }

        /// <summary>
        /// The gamers signed in at the moment: always empty.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        /// <summary>
        /// Raised when a gamer signs in (never).
        /// </summary>
        public static event EventHandler<SignedInEventArgs> SignedIn;

        /// <summary>
        /// Raised when a gamer signs out (never).
        /// </summary>
        public static event EventHandler<SignedOutEventArgs> SignedOut;
    }

    /// <summary>
    /// The signed-in gamers, also looked up by the PlayerIndex they play with.
    /// </summary>
    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        public SignedInGamerCollection()
            : base(new List<SignedInGamer>())
        {
        }

        /// <summary>
        /// The gamer signed in with the given PlayerIndex, or null if there is none.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == index)
                        return gamer;
                }
                return null;
            }
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    /// <summary>
    /// The system overlay (sign-in, message boxes ...): never shown.
    /// </summary>
    public static class Guide
    {
        public static bool IsVisible
        {
            get { return false; }
        }
    }
}
