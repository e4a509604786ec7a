/*
 * Holds three texture atlases as static properties for enemies, particles and the player. Each
 * property is null until GenerateSharedMegaTextures creates them on a graphics device, and calling
 * it again replaces all three.
 */
using Microsoft.Xna.Framework.Graphics;

using Shared.Graphics;

namespace Graphics
{
    public class SharedMegaTextures
    {
        static MegaTexture enemiesMegaTexture;
        public static MegaTexture EnemiesMegaTexture { get { return enemiesMegaTexture; } }
        
        static MegaTexture particlesMegaTexture;
        public static MegaTexture ParticlesMegaTexture { get { return particlesMegaTexture; } }

        static MegaTexture playerMegaTexture;
        public static MegaTexture PlayerMegaTexture { get { return playerMegaTexture; } }

        public static void GenerateSharedMegaTextures(GraphicsDevice graphics)
        {
            enemiesMegaTexture = new MegaTexture(graphics, 1024, 1024, 32);
            particlesMegaTexture = new MegaTexture(graphics, 512, 256);
            playerMegaTexture = new MegaTexture(graphics, 128, 128);

            // Only the player atlas uses ImmediateMode; the other two enable AutoCreation.
            enemiesMegaTexture.AutoCreation = true;
            particlesMegaTexture.AutoCreation = true;
            playerMegaTexture.ImmediateMode = true;
        }
    }
}
