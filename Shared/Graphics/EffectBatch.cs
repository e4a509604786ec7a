/*
 * Collects colored, textured vertices and their indices from many small draw calls into one pair
 * of buffers, and sends them to the graphics device in as few draws as it can. Callers pass meshes
 * to DrawIndexedListTriangles or DrawIndexedListLines. Each appends the vertices and rebases the
 * indices onto the shared buffer; when World, DiffuseColor or Alpha differ from their defaults, it
 * also bakes them into the copied vertices. Flush draws everything queued, all of one primitive
 * type, through every pass of the effect and then empties the buffers. It runs by itself when the
 * type changes or a limit is reached; callers call it at the end to draw what remains.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared.Graphics;
using Shared.Utils;

namespace Shared.Graphics
{
    /// <summary>
    /// A rendering tool to implement graphics stuff like lines and triangles.
    /// </summary>
    public class EffectBatch : IDisposable
    {
        #region Constants

        /// <summary>
        /// These are the flush thresholds: a call that would bring the vertex count to 4096 or
        /// more, or the index count to 12288 or more, flushes first.
        /// </summary>
        public const int VerticesCapacity = 4096;
        public const int IndexesCapacity = VerticesCapacity * 3;

        #endregion

        #region Fields

        /// <summary>
        /// Geometry queued since the last Flush; the index list holds positions in this vertex
        /// list, not in the callers' arrays.
        /// </summary>
        protected StaticList<VertexPositionColorTexture> vertices;
        protected StaticList<short> indexes;

        protected GraphicsDevice graphics;
        protected Effect effect;
        /// <summary>
        /// Primitive type of everything queued; a draw call of another type flushes before adding,
        /// so one device draw never mixes types.
        /// </summary>
        protected PrimitiveType currentPrimitiveType;
        /// <summary>
        /// World transform, tint and alpha are applied on the CPU as vertices are added, since
        /// Flush resets the effect's own World and DiffuseColor.
        /// </summary>
        protected Matrix transform = Matrix.Identity;

        protected Vector3 diffuseColor = new Vector3(1, 1, 1);
        protected float alpha = 1;

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves graphics and effect unset, so Init must be called before any Flush.
        /// </summary>
        public EffectBatch()
        {
            vertices = new StaticList<VertexPositionColorTexture>(2 * VerticesCapacity);
            indexes = new StaticList<short>(2 * IndexesCapacity);
        }

        public EffectBatch(GraphicsDevice graphics, Effect effect)
        {
            vertices = new StaticList<VertexPositionColorTexture>(2 * VerticesCapacity);
            indexes = new StaticList<short>(2 * IndexesCapacity);
            Init(graphics, effect);
        }

        public EffectBatch(GraphicsDevice graphics, Effect effect, int initialVertexCapacity)
        {
            vertices = new StaticList<VertexPositionColorTexture>(2 * initialVertexCapacity);
            indexes = new StaticList<short>(6 * initialVertexCapacity);
            Init(graphics, effect);
        }

        #endregion

        #region Properties

        public int NumVertices
        {
            get { return vertices.Count; }
        }

        public int NumIndexes
        {
            get { return indexes.Count; }
        }

        public Effect Effect
        {
            get { return effect; }
        }

        public Matrix World
        {
            get { return transform; }
            set { transform = value; }
        }

        public Vector3 DiffuseColor
        {
            get { return diffuseColor; }
            set { diffuseColor = value; }
        }

        public float Alpha
        {
            get { return alpha; }
            set { alpha = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A null effect is replaced by a new BasicEffect with a white diffuse color and an
        /// identity world. Either way the batch owns the effect from here, since Dispose disposes
        /// it.
        /// </summary>
        public void Init(GraphicsDevice graphics, Effect effect)
        {
            this.graphics = graphics;
            if (effect != null)
            {
                this.effect = effect;
                return;
            }
            else
            {
                BasicEffect basicEffect = new BasicEffect(graphics);
                basicEffect.DiffuseColor = new Vector3(1, 1, 1);
                basicEffect.World = Matrix.Identity;
                this.effect = basicEffect;
            }
        }

        /// <summary>
        /// After this the lists are null, so any further draw or Flush throws
        /// NullReferenceException.
        /// </summary>
        public virtual void Dispose()
        {
            if (effect != null)
            {
                effect.Dispose();
            }

            effect = null;
            vertices = null;
            indexes = null;
            graphics = null;
        }

        public virtual void DrawIndexedListTriangles(
            VertexPositionColorTexture[] _vertices,
            int baseVertexIndex,
            int numVertices,
            short[] _indices,
            int startIndex,
            int primitiveCount)
        {
            // Flushes when switching to triangles or when the new mesh would reach a limit. For
            // example, with 4000 vertices queued, adding 100 gives 4100 >= 4096, so the queue is
            // drawn and emptied first.
            if (currentPrimitiveType != PrimitiveType.TriangleList ||
                vertices.Count + numVertices >= (VerticesCapacity) ||
                indexes.Count + 3 * primitiveCount >= IndexesCapacity)
            {
                Flush();
                currentPrimitiveType = PrimitiveType.TriangleList;
            }

            // Index of the first appended vertex; adding it to each caller index rebases it, so
            // for a mesh appended at 10 its index 0 is stored as 10.
            int vertexStart = vertices.Count;
            for (int i = 0; i < numVertices; i++)
            {
                vertices.Add(_vertices[baseVertexIndex + i ]);
            }

            for (int i = 0; i < primitiveCount * 3; i++)
            {
                // The checked cast makes an index above 32767 throw OverflowException instead of
                // wrapping to a negative short.
                short index = checked((short)(_indices[startIndex + i] + vertexStart));
                indexes.Add(index);
            }

            // Skipped when all three are at their defaults, so meshes that are not tinted or moved
            // are copied unchanged.
            if (diffuseColor != Vector3.One ||
                transform != Matrix.Identity ||
                alpha != 1)
            {
                for (int i = 0; i < numVertices; i++)
                {
                    Color c = vertices[vertexStart + i].Color;
                    Vector3 pos = vertices[vertexStart + i].Position;
                    pos = Vector3.Transform(pos, transform);
                    // Each channel is scaled and truncated: R 200 with diffuseColor.X 0.5 gives
                    // 100, and alpha 0.5 halves A. Texture coordinates are kept.
                    c.R = (byte)(c.R * diffuseColor.X);
                    c.G = (byte)(c.G * diffuseColor.Y);
                    c.B = (byte)(c.B * diffuseColor.Z);
                    c.A = (byte)(c.A * alpha);
                    vertices[vertexStart + i] = new VertexPositionColorTexture(pos, c, vertices[vertexStart + i].TextureCoordinate);
                }
            }
        }

        public virtual void DrawIndexedListLines(
            VertexPositionColorTexture[] _vertices,
            int baseVertexIndex,
            int numVertices,
            short[] _indices,
            int startIndex,
            int primitiveCount)
        {
            // Same flushing rule as for triangles, counting two indices per line.
            if (currentPrimitiveType != PrimitiveType.LineList ||
                vertices.Count + numVertices >= (VerticesCapacity) ||
                indexes.Count + 2 * primitiveCount >= IndexesCapacity)
            {
                Flush();
                currentPrimitiveType = PrimitiveType.LineList;
            }

            int vertexStart = vertices.Count;
            for (int i = 0; i < numVertices; i++)
            {
                vertices.Add(_vertices[baseVertexIndex + i]);
            }

            for (int i = 0; i < primitiveCount * 2; i++)
            {
                short index = checked((short)(_indices[startIndex + i] + vertexStart));
                indexes.Add(index);
            }

            if (diffuseColor != Vector3.One ||
                transform != Matrix.Identity ||
                alpha != 1)
            {
                for (int i = 0; i < numVertices; i++)
                {
                    Color c = vertices[vertexStart + i].Color;
                    Vector3 pos = vertices[vertexStart + i].Position;
                    pos = Vector3.Transform(pos, transform);
                    c.R = (byte)(c.R * diffuseColor.X);
                    c.G = (byte)(c.G * diffuseColor.Y);
                    c.B = (byte)(c.B * diffuseColor.Z);
                    c.A = (byte)(c.A * alpha);
                    vertices[vertexStart + i] = new VertexPositionColorTexture(pos, c, vertices[vertexStart + i].TextureCoordinate);
                }
            }
        }

        public virtual void Flush()
        {
            // Timing under this label is closed by the matching EndProfiling after the buffers are
            // cleared.
            Profiler.Instance.StartProfiling("EffectBatch.Flush()");

            // Only a BasicEffect is adjusted. Vertex colors are turned on, and its world and
            // diffuse color are reset because they are already baked into the vertices; any other
            // effect is used as it is.
            BasicEffect basicEffect = effect as BasicEffect;
            if (basicEffect != null)
            {
                basicEffect.VertexColorEnabled = true;
                basicEffect.DiffuseColor = new Vector3(1, 1, 1);
                basicEffect.World = Matrix.Identity;
            }

            // With nothing queued no draw is issued, but the buffers are still cleared below.
            if (vertices.Count != 0 && indexes.Count != 0)
            {
                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    
                    // The primitive count comes from the index count: 12 indices make 4 triangles
                    // or 6 lines. Only the first Count entries of each backing array are drawn.
                    switch (currentPrimitiveType)
                    {
                        case PrimitiveType.TriangleList:
                            graphics.DrawUserIndexedPrimitives<VertexPositionColorTexture>(
                                PrimitiveType.TriangleList,
                                vertices.Array,
                                0,
                                vertices.Count,
                                indexes.Array,
                                0,
                                indexes.Count / 3);
                            break;
                        case PrimitiveType.LineList:
                            graphics.DrawUserIndexedPrimitives<VertexPositionColorTexture>(
                                PrimitiveType.LineList,
                                vertices.Array,
                                0,
                                vertices.Count,
                                indexes.Array,
                                0,
                                indexes.Count / 2);
                            break;
                        default:
                            break;
                    }
                }
            }

            // Clearing after the draw lets the next batch rebase its indices from 0.
            vertices.Clear();
            indexes.Clear();
            Profiler.Instance.EndProfiling("EffectBatch.Flush()");
        }

        #endregion
    }

}
