using Microsoft.Xna.Framework;

namespace Graphics
{
    /// <summary>
    /// A node of a character's skeleton: parts, tentacle bones and particle systems hang from one
    /// and follow its world transform.
    /// </summary>
    public interface IBone
    {
        /// <summary>
        /// Transform relative to the parent bone
        /// </summary>
        Matrix LocalTransform { get; }

        /// <summary>
        /// World transform
        /// </summary>
        Matrix Transform { get; }

        /// <summary>
        /// World position
        /// </summary>
        Vector3 Pos { get; }

        /// <summary>
        /// World velocity, in units per second
        /// </summary>
        Vector3 Vel { get; }
    }
}
