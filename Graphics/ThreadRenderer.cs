/*
 * Draws threads as textured quads between pairs of points, batched through an EffectBatch driven
 * by a BasicEffect. The effect uses either a solid texture or a dashed one. Drawing must be
 * bracketed: StartRenderingThreads saves the device states and sets up depth, blending, culling,
 * the camera and sampling. RenderThread calls then queue the quads, and EndRenderingThreads
 * flushes the batch and restores the saved states. Each RenderThread call rewrites one shared
 * four-vertex array and advances a V coordinate that the caller passes by ref, so consecutive
 * segments continue the dash pattern.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Shared.Graphics;
using Shared.Particles;
using Shared.Utils;

namespace Graphics {
    public class ThreadRenderer {
        public const string NormalThreadTextureFilename = "Effects\\Thread\\Thread-2";
        public const string DashedThreadTextureFilename = "Effects\\Thread\\Thread_Dashed";
        public const float DefaultWidth = 1.25f;
        public const float DashPeriod = 15.0f;
        /// <summary>
        /// The texture repeats once for every 15 units of distance along the thread.
        /// </summary>
        public const float DashFreq = 1.0f / DashPeriod;

        private GraphicsDevice graphics;

        private BasicEffect effect;

        /// <summary>
        /// Captured in StartRenderingThreads and put back in EndRenderingThreads, so these values
        /// only mean something between those two calls.
        /// </summary>
        private DepthStencilState origDepthState;
        private BlendState origBlendState;
        private RasterizerState origRasterState;

        private EffectBatch batchRender;

        private Texture2D normalTexture;
        private Texture2D dashedTexture;

        /// <summary>
        /// A scratch quad reused on every RenderThread call, whose positions, colours and UVs are
        /// all overwritten before each draw.
        /// </summary>
        private VertexPositionColorTexture[] vertices;
        private short[] indices;

        private float width;
        public float Width {
            get { return width; }
        }

        private bool renderingStarted = false;
        public bool RenderingStarted {
            get { return renderingStarted; }
        }

        public Texture2D NormalTexture {
            get { return normalTexture; }
        }
        public Texture2D DashedTexture {
            get { return dashedTexture; }
        }

        public bool DashThread {
            // Switching textures changes the effect, which also affects quads already queued and
            // not yet flushed.
            get { return effect.Texture == dashedTexture; }
            set {
                if (value)
                    effect.Texture = dashedTexture;
                else
                    effect.Texture = normalTexture;
            }
        }

        public ThreadRenderer(GraphicsDevice graphics) {
            this.width = DefaultWidth;
            this.graphics = graphics;

            effect = new BasicEffect(graphics);
            effect.DiffuseColor = new Vector3(1.0f, 1.0f, 1.0f);
            effect.VertexColorEnabled = true;

            batchRender = new EffectBatch(graphics, effect, 1024);

            vertices = new VertexPositionColorTexture[4];
            vertices[0] = new VertexPositionColorTexture(Vector3.Zero, Color.White, new Vector2(0.0f, 0.0f));
            vertices[1] = new VertexPositionColorTexture(Vector3.Zero, Color.White, new Vector2(1.0f, 0.0f));
            // The starting V values are placeholders, because CalculateVerticesUVs sets every
            // texture coordinate before each draw.
            vertices[2] = new VertexPositionColorTexture(Vector3.Zero, Color.White, new Vector2(0.0f, 10.0f));
            vertices[3] = new VertexPositionColorTexture(Vector3.Zero, Color.White, new Vector2(1.0f, 10.0f));

            // Two triangles, 0-1-2 and 1-2-3, share the diagonal 1-2. Culling is turned off while
            // threads are drawn, so their winding does not matter.
            indices = new short[6];
            indices[0] = 0;
            indices[1] = 1;
            indices[2] = 2;
            indices[3] = 1;
            indices[4] = 2;
            indices[5] = 3;
        }

        public void LoadContent(ContentManager content) {
            // A load failure is only logged. The textures can then stay null, and texturing is not
            // enabled.
            try {
                normalTexture = content.Load<Texture2D>(NormalThreadTextureFilename);
                dashedTexture = content.Load<Texture2D>(DashedThreadTextureFilename);
                effect.Texture = normalTexture;
                effect.TextureEnabled = true;
            } catch (Exception e) {
                Log.WriteLine("Error loading thread textures from: " + NormalThreadTextureFilename + " and " + DashedThreadTextureFilename);
                Log.WriteLine(e.ToString());
            }
        }

        public void UnloadContent() {
            normalTexture = null;
        }

        public void StartRenderingThreads(BaseCamera camera) {
            origDepthState = graphics.DepthStencilState;
            origBlendState = graphics.BlendState;
            origRasterState = graphics.RasterizerState;

            // Threads are drawn without depth testing, with alpha blending and with both faces
            // visible.
            graphics.DepthStencilState = DepthStencilState.None;
            graphics.BlendState = BlendState.AlphaBlend;
            graphics.RasterizerState = RasterizerState.CullNone;

            camera.SetBasicEffect(effect);
            // The sampler is set after the pass is applied, so the wrapping sampler is the one in
            // effect. Wrapping lets V grow past 1 so the dash pattern repeats.
            effect.CurrentTechnique.Passes[0].Apply();
            graphics.SamplerStates[0] = SamplerState.LinearWrap;
            renderingStarted = true;
        }

        public void EndRenderingThreads() {
            // The flush must happen before the states are restored, so that the queued quads draw
            // with the thread states.
            batchRender.Flush();
            renderingStarted = false;
            graphics.DepthStencilState = origDepthState;
            graphics.BlendState = origBlendState;
            graphics.RasterizerState = origRasterState;
        }

        public void RenderThread(Vector3 ini, Vector3 end, Vector3 iniNorm, Vector3 endNorm, Color color, ref float v) {
            // Each endpoint is pushed sideways by width along its own normal, which lets the two
            // ends of a segment tilt differently. Vertices 0 and 2 lie on the minus side and
            // vertices 1 and 3 on the plus side.
            vertices[0].Position = ini - width * iniNorm;
            vertices[0].Color = color;
            vertices[1].Position = ini + width * iniNorm;
            vertices[1].Color = color;
            vertices[2].Position = end - width * endNorm;
            vertices[2].Color = color;
            vertices[3].Position = end + width * endNorm;
            vertices[3].Color = color;
            CalculateVerticesUVs(ini, end, ref v);
            batchRender.DrawIndexedListTriangles(vertices, 0, 4, indices, 0, 2);
        }

        private void CalculateVerticesUVs(Vector3 ini, Vector3 end, ref float v) {
            // V is measured along X when the segment is almost horizontal, and along Y otherwise.
            Vector3 dir = end - ini;

            // Check if the tangent (end - ini) has almost no Y component
            bool isHorizontal = Math.Abs(dir.Y) < 0.00001f;

            // Using the tangent as a reference axis, calculate the position of the thread's
            // vertices relative to the thread's origin
            float p0 = isHorizontal ?
                vertices[0].Position.X - ini.X :
                vertices[0].Position.Y - ini.Y;

            float p1 = isHorizontal ?
                vertices[1].Position.X - ini.X :
                vertices[1].Position.Y - ini.Y;

            float p2 = isHorizontal ?
                vertices[2].Position.X - ini.X :
                vertices[2].Position.Y - ini.Y;

            float p3 = isHorizontal ?
                vertices[3].Position.X - ini.X :
                vertices[3].Position.Y - ini.Y;

            // Check the sign of the reference axis we're using for positions. Select
            // the corresponding sign based on the comparison
            float posSign = isHorizontal ?
                dir.X :
                dir.Y;

            // The sign makes distances grow in the direction from ini to end, so a segment drawn
            // backwards still gets increasing V.
            posSign = posSign >= 0.0f ? 1.0f : -1.0f;

            p0 *= posSign;
            p1 *= posSign;
            p2 *= posSign;
            p3 *= posSign;

            // Normalize positions so that the vertices have the same V value if horizontally aligned
            if (p0 < p1) {
                // The segment ini-end is pointing down
                //  0*p0--1*p1
                //  |     |  hor
                //  2*p2--3*p3
                p1 -= p0;
                p0 = 0.0f;
            } else {
                // The segment ini-end is pointing up
                //  0*p0--1*p1
                //  | hor    |
                //  2*p2--3*p3
                p0 -= p1;
                p1 = 0.0f;
            }

            // Example: ini (0,0), end (30,0) with normal (0,1) gives p0 = p1 = 0 and p2 = p3 = 30.
            // The V values are then v, v, v + 2 and v + 2, that is, two dash periods over 30
            // units.
            float uvoffset = v + p0 * DashFreq;
            vertices[0].TextureCoordinate = new Vector2(0.0f, uvoffset);
            uvoffset = v + p1 * DashFreq;
            vertices[1].TextureCoordinate = new Vector2(1.0f, uvoffset);
            uvoffset = v + p2 * DashFreq;
            vertices[2].TextureCoordinate = new Vector2(0.0f, uvoffset);
            uvoffset = v + p3 * DashFreq;
            vertices[3].TextureCoordinate = new Vector2(1.0f, uvoffset);

            // The larger end V becomes the next segment's starting v, so a chain of RenderThread
            // calls continues the pattern without a jump.
            v = Math.Max(vertices[2].TextureCoordinate.Y, vertices[3].TextureCoordinate.Y);
        }
    }
}
