using Microsoft.Xna.Framework;

namespace Graphics
{
    /// <summary>
    /// Something that moves over the canvas and disturbs it (the player, the enemies): the canvas
    /// and the ponds read where it is, where it heads and how hard it pushes.
    /// </summary>
    public interface ICanvasFXActor
    {
        bool GenerateCanvasForce { get; }
        Vector2 ActorPos { get; }
        Vector2 ActorDir { get; }
        Vector2 ActorUp { get; }
        bool Active { get; }
        Color ActorLightingColor { get; }
        float CanvasForce { get; }
        float CanvasForceRadius { get; }
    }
}
