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
            base.DrawIndexedListTriangles(_vertices, baseVertexIndex, numVertices, _indices, startIndex, primitiveCount);

            // The base appended copies of this call's vertices last (after any flush), so their
            // UVs are remapped there and the caller's array is left untouched.
            for (int i = vertices.Count - numVertices; i < vertices.Count; i++)
            {
                VertexPositionColorTexture vertex = vertices[i];
                vertex.TextureCoordinate = megaTexture.TransformUV(texture, vertex.TextureCoordinate);
                vertices[i] = vertex;
            }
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
