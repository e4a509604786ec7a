using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shared.Graphics
{
    /// <summary>
    /// An EffectBatch whose triangles sample a MegaTexture. Texture selects the packed texture the
    /// next triangles use: their UVs are mapped into its place in the mega texture, so textures
    /// packed together draw in one batch. A mega texture in immediate mode packs nothing, so there
    /// the batch draws with the selected texture itself and flushes when it changes.
    /// </summary>
    public class MegaTextureBatch : EffectBatch
    {
        #region Fields

        protected MegaTexture megaTexture;
        protected Texture2D texture;
        /// <summary>
        /// Copy of the caller's vertices with remapped UVs; the caller's array is left untouched.
        /// </summary>
        private VertexPositionColorTexture[] remapped = new VertexPositionColorTexture[64];

        #endregion

        #region Constructor

        public MegaTextureBatch(GraphicsDevice graphics, Effect effect, MegaTexture megaTexture)
            : base(graphics, effect)
        {
            this.megaTexture = megaTexture;
        }

        #endregion

        #region Properties

        public MegaTexture MegaTexture
        {
            get { return megaTexture; }
        }

        /// <summary>
        /// Null selects the mega texture's plain color block (or no texture in immediate mode).
        /// </summary>
        public Texture2D Texture
        {
            get { return texture; }
            set
            {
                if (megaTexture.ImmediateMode && value != texture)
                {
                    Flush();
                }
                texture = value;
            }
        }

        #endregion

        #region Methods

        public override void DrawIndexedListTriangles(
            VertexPositionColorTexture[] _vertices,
            int baseVertexIndex,
            int numVertices,
            short[] _indices,
            int startIndex,
            int primitiveCount)
        {
            if (remapped.Length < numVertices)
            {
                remapped = new VertexPositionColorTexture[Math.Max(numVertices, 2 * remapped.Length)];
            }
            for (int i = 0; i < numVertices; i++)
            {
                remapped[i] = _vertices[baseVertexIndex + i];
                remapped[i].TextureCoordinate = megaTexture.TransformUV(texture, remapped[i].TextureCoordinate);
            }
            base.DrawIndexedListTriangles(remapped, 0, numVertices, _indices, startIndex, primitiveCount);
        }

        public override void Flush()
        {
            BasicEffect basicEffect = effect as BasicEffect;
            if (basicEffect != null)
            {
                Texture2D drawTexture = megaTexture.ImmediateMode ? texture : megaTexture.Texture;
                basicEffect.Texture = drawTexture;
                basicEffect.TextureEnabled = (drawTexture != null);
            }
            base.Flush();
        }

        #endregion
    }
}
