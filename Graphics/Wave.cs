/*
 * Draws one expanding coloured ring centred on its WaveSystem's position, built as a 32-segment
 * band in the XY plane. Speed, thickness, duration and the colour ramp are read live from the
 * system's Desc, so a Wave holds only its own elapsed time, radius, colour and tint. Init binds
 * the wave to a system and resets its time, so the parameterless constructor can be followed by
 * Init and a wave can be reused. Each Update advances time, radius and colour, and Render then
 * places the ring vertices and draws them through the system's effect batch.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EcoFishSetupInfo;

using Shared.Graphics;

namespace Graphics
{
    public class Wave
    {
        public const int NumDivisions = 32;
        public const float WavesZ = 0f;

        private WaveSystem system;

        /// <summary>
        /// Compared against the live Duration on every read; Update keeps advancing time past it.
        /// </summary>
        public bool Finished
        {
            get { return time >= this.Duration; }
        }
        public WaveSystemDesc Desc
        {
            get { return this.system.Desc; }
        }
        public Vector3 Center
        {
            get { return this.system.Pos; }
        }

        /// <summary>
        /// Distance from the centre to the middle of the band, equal to Speed × elapsed time.
        /// </summary>
        private float radius;

        private float time;

        /// <summary>
        /// Fully transparent black until the first Update computes a colour.
        /// </summary>
        private Color col = new Color(0, 0, 0, 0);
        /// <summary>
        /// Multiplied component by component into the ramp colour, alpha included.
        /// </summary>
        private Vector4 tint = new Vector4(1, 1, 1, 1);
        public Vector4 Tint
        {
            get { return this.tint; }
            set { this.tint = value; }
        }

        public float Speed
        {
            get { return this.system.Desc.WaveSpeed; }
        }
        public float Size
        {
            get { return this.system.Desc.WaveSize; }
        }
        public float Duration
        {
            get { return this.system.Desc.WaveDuration; }
        }
        public Vector4[] Colors
        {
            get { return this.system.Desc.WaveColors; }
        }

        private VertexPositionColorTexture[] vertices;
        private short[] indexes;

        protected GraphicsDevice Graphics
        {
            get
            {
                return this.system.Graphics;
            }
        }
        protected EffectBatch Effect
        {
            get
            {
                return this.system.Effect;
            }
        }

        public Wave() { }

        public Wave(WaveSystem system)
        {
            Init(system);
        }
        public void Init(WaveSystem system)
        {
            this.system = system;
            this.radius = 0;
            this.time = 0;
            this.col = new Color(0, 0, 0, 0);
            this.InitGraphics();
        }

        private void InitGraphics()
        {
            // Indices 0–31 are the inner ring and 32–63 the outer ring.
            this.vertices = new VertexPositionColorTexture[NumDivisions * 2];
            this.indexes = new short[NumDivisions * 2 * 3];
            for (int i = 0; i < this.vertices.Length; i++)
            {
                this.vertices[i] = new VertexPositionColorTexture();
            }
            // Segment i joins inner vertices i and j with outer vertices i and j as two triangles;
            // j wraps from 31 to 0 so the last segment closes the ring.
            for (short i = 0; i < NumDivisions; i++)
            {
                short j = (short)((i + 1) % Wave.NumDivisions);
                short iOuter = (short)(Wave.NumDivisions + i);
                short jOuter = (short)(Wave.NumDivisions + j);
                indexes[6 * i] = i;
                indexes[6 * i + 1] = iOuter;
                indexes[6 * i + 2] = j;
                indexes[6 * i + 3] = j;
                indexes[6 * i + 4] = iOuter;
                indexes[6 * i + 5] = jOuter;
            }
        }
        public void Update(float deltaTime)
        {
            this.time += deltaTime;
            // Recomputed from total time rather than incremented, so the radius does not drift
            // with frame timing.
            this.radius = this.Speed * time;
            this.UpdateColor();
        }
        public void Render(float deltaTime)
        {
            this.UpdateVertices();
            // Two triangles per segment, 64 in all, over the 64 vertices.
            this.Effect.DrawIndexedListTriangles(vertices, 0, vertices.Length, indexes, 0, 2 * NumDivisions);
        }

        /// <summary>
        /// Splits the duration into one interval per colour and blends each colour into the next.
        /// With a duration of 3 and three colours, each interval is 1: at 0.5 the result is halfway
        /// between the first and second colours, at 1.5 halfway between the second and third, and
        /// from 2 onward it holds the last. With no colours the base is opaque white before
        /// tinting.
        /// </summary>
        private void UpdateColor()
        {
            Vector4 col = new Vector4(1, 1, 1, 1);
            if (this.Colors.Length > 0)
            {
                // Find Color
                float colorsIntervalDuration = this.Duration / this.Colors.Length;
                int startColorIndex = (int)Math.Max(0, this.time / colorsIntervalDuration);
                int endColorIndex = startColorIndex + 1;
                if (startColorIndex < this.Colors.Length - 1)
                {
                    // Lerp colors
                    float localTime = this.time % colorsIntervalDuration;
                    float fraction = localTime / colorsIntervalDuration;
                    col = (1 - fraction) * this.Colors[startColorIndex] + (fraction * this.Colors[endColorIndex]);
                }
                else
                {
                    // Use the last color
                    col = this.Colors[this.Colors.Length - 1];
                }
            }
            
            col.X *= this.tint.X;
            col.Y *= this.tint.Y;
            col.Z *= this.tint.Z;
            col.W *= this.tint.W;

            // Packed into a Color that UpdateVertices copies to every vertex.
            this.col = new Color(col);
        }

        /// <summary>
        /// The inner edge is clamped at zero, so early on the band is a filled disc: with Size 4
        /// and radius 1, the inner radius is 0 rather than -1 and the outer radius is 3.
        /// </summary>
        private void UpdateVertices()
        {
            float innerRadius = Math.Max(0, this.radius - (0.5f * this.Size));
            float outerRadius = this.radius + (0.5f * this.Size);
            for(int i=0; i<Wave.NumDivisions; i++)
            {
                // Vertices are spaced 2π/32 apart, 11.25 degrees, starting on the +X axis.
                float radAngle = ((float)i / (float)Wave.NumDivisions) * MathHelper.TwoPi;
                float sin = (float)Math.Sin(radAngle);
                float cos = (float)Math.Cos(radAngle);
                int iSmaller = i;
                int iBigger = i + Wave.NumDivisions;
                vertices[iSmaller].Position =
                    this.Center + new Vector3(innerRadius * cos, innerRadius * sin, 0);
                vertices[iSmaller].Color = col;
                vertices[iBigger].Position =
                    this.Center + new Vector3(outerRadius * cos, outerRadius * sin, 0);
                vertices[iBigger].Color = col;
            }
        }
    }
}
