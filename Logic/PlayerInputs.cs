/*
 * Declares the rebound delegate and a plain struct that bundles the input vectors with the
 * new-thread request flag.
 */
using Microsoft.Xna.Framework;

namespace Logic
{
    public delegate void ThreadReboundDelegate(object sender, Vector2 pos, Vector2 insideDir);

    public struct PlayerInputs
    {
        public Vector2 thumbDirection;
        public Vector2 direction;
        public Vector2 movDirection;
        public bool createNewThread;
    }
}
