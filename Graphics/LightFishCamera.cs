using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared.Graphics;

namespace Graphics
{
    /// <summary>
    /// The game camera: an orthographic view over a level rectangle, looking along +Z with
    /// world -Y up, so the world reads like the screen (X right, Y down). At zoom 1 it shows the
    /// whole rectangle at the screen's aspect ratio; higher zooms show less and follow the player,
    /// never leaving the rectangle.
    /// </summary>
    public class LightFishCamera : OrthographicCamera
    {
        /// <summary>
        /// Share of the distance to the player covered per second while following it.
        /// </summary>
        public const float FollowSpeed = 5.0f;

        #region Members

        private Rectangle bounds;
        private float zoom;
        private ICanvasFXActor player;

        #endregion

        #region Properties

        /// <summary>
        /// The actor the camera follows; null keeps it where it is.
        /// </summary>
        public ICanvasFXActor Player
        {
            get { return player; }
            set { player = value; }
        }

        #endregion

        public LightFishCamera(Rectangle bounds, float zoom, GraphicsDevice graphics)
        {
            this.bounds = bounds;
            this.zoom = (zoom > 0.0f) ? zoom : 1.0f;

            float aspect = graphics.Viewport.AspectRatio;
            float width = Math.Max(bounds.Width, bounds.Height * aspect) / this.zoom;

            Direction = Vector3.UnitZ;
            Up = -Vector3.UnitY;
            SetCamera(new Vector3(bounds.Center.X, bounds.Center.Y, 0.0f), width, width / aspect);
        }

        public void UnloadContent()
        {
            player = null;
        }

        public void Update(float deltaTime)
        {
            Vector3 target = Center;
            if (player != null)
            {
                Vector2 playerPos = player.ActorPos;
                float k = MathHelper.Clamp(FollowSpeed * deltaTime, 0.0f, 1.0f);
                target.X += k * (playerPos.X - target.X);
                target.Y += k * (playerPos.Y - target.Y);
            }

            target.X = ClampToBounds(target.X, Width, bounds.Left, bounds.Right);
            target.Y = ClampToBounds(target.Y, Height, bounds.Top, bounds.Bottom);

            if (target != Center)
                Center = target;
        }

        /// <summary>
        /// Keeps the view inside [min, max]; a view wider than that range is centred on it.
        /// </summary>
        private static float ClampToBounds(float center, float size, float min, float max)
        {
            if (size >= max - min)
                return 0.5f * (min + max);
            return MathHelper.Clamp(center, min + 0.5f * size, max - 0.5f * size);
        }
    }
}
