/*
 * Describes one directional light as an on/off flag, a direction and a color. A default value is
 * inactive, with a zero direction and an all-zero color.
 */
using Microsoft.Xna.Framework;

namespace Shared.Graphics
{
    public struct WoGBasicDirectionalLightDesc
    {
        public bool Active
        {
            get { return this.active; }
            set { this.active = value; }
        }

        public Vector3 Direction
        {
            get { return this.direction; }
            set { this.direction = value; }
        }

        public Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }

        private bool active;
        private Vector3 direction;
        private Color color;
    }
}
