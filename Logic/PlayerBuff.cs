/*
 * Abstract base for a player buff: a subclass supplies a name, three description lines and an
 * icon, and applies its effect to the game setup.
 */
using EcoFishSetupInfo;
using Microsoft.Xna.Framework.Graphics;

namespace Logic
{
    public abstract class PlayerBuff
    {
        public abstract string Name { get; }
        public abstract string DescriptionLine1 { get; }
        public abstract string DescriptionLine2 { get; }
        public abstract string DescriptionLine3 { get; }
        public abstract Texture2D Icon { get; }

        public abstract void ApplyBuff( GameSetupInfo setupInfo );
    }
}
