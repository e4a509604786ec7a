using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Shared.Utils
{
    public static class XboxGamerUtils
    {
        /// <summary>
        /// The gamer signed in on the given controller, or null if none is.
        /// </summary>
        public static SignedInGamer FindSignedInGamer(PlayerIndex playerIndex)
        {
            return SignedInGamer.SignedInGamers[playerIndex];
        }
    }
}
