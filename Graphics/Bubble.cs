/*
 * Animates a single pooled bubble drawn as a flat square quad in the XY plane around its position.
 * The owning BubblesSystem supplies the timings, radius and scale settings from its Desc, the
 * renderer and textures, and the particle systems used when the bubble bursts. Reset starts a new
 * life in Growing. Each Update adds elapsed time and steps through Growing, MaxSize, Exploding and
 * Finished against cumulative thresholds. Render rebuilds the quad corners from the current radius
 * before drawing, and a Finished bubble counts as free for reuse.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Shared.Particles;
using Shared.Graphics;

namespace Graphics
{
    public class Bubble
    {
        public enum BubbleState
        { 
            Growing,
            MaxSize,
            Exploding,
            Finished
        }

        private BubblesSystem system;
        private Vector3 pos;
        /// <summary>
        /// Starts as Finished so a freshly built pool entry counts as free until Reset is called.
        /// </summary>
        private BubbleState state = BubbleState.Finished;
        public float Time
        {
            get
            {
                return this.time;
            }
        }
        /// <summary>
        /// Seconds since the last Reset, accumulated across all phases rather than restarted per
        /// phase.
        /// </summary>
        private float time;
        public Vector3 Pos
        {
            get
            {
                return this.pos;
            }
        }
        public BubbleState State
        {
            get
            {
                return this.state;
            }
        }
        public bool Finished
        {
            get
            {
                return this.state == BubbleState.Finished;
            }
        }
        /// <summary>
        /// Grows linearly over the growing period; for example, a growing time of 2 and a max
        /// radius of 10 give a radius of 5 at time 1. A non-positive growing time means full size
        /// at once.
        /// </summary>
        protected float Radius
        {
            get
            {
                float maxRadiusSize = this.system.Desc.MaxBubbleRadius;
                float growingTime = this.system.Desc.BubbleGrowingTime;
                if (growingTime <= 0)
                    return maxRadiusSize;
                // The radius is clamped at max, so it holds at full size in the MaxSize and
                // Exploding phases.
                float radius = MathHelper.Min(this.time / growingTime, 1f) * maxRadiusSize;
                return radius;
            }
        }

        /// <summary>
        /// Four quad corners whose UVs are fixed at creation; only Position is rewritten
        /// afterwards.
        /// </summary>
        private VertexPositionColorTexture[] vertices;
        private short[] indices;

        public Bubble(Vector3 pos, BubblesSystem system)
        {
            this.system = system;
            this.pos = pos;
            this.CreateGraphicsStuff();
        }

        /// <summary>
        /// Reuses this instance for a new bubble; all four corners collapse onto the position, so
        /// the quad has zero area until UpdateVertices spreads them.
        /// </summary>
        public void Reset(Vector3 pos)
        {
            this.pos = pos;
            this.time = 0;
            this.state = BubbleState.Growing;
            for (int i = 0; i < 4; i++)
                this.vertices[i].Position = pos;
        }

        private void CreateGraphicsStuff()
        {
            this.vertices = new VertexPositionColorTexture[] { 
                new VertexPositionColorTexture(this.pos, Color.White, new Vector2(0, 0)),
                new VertexPositionColorTexture(this.pos, Color.White, new Vector2(1, 0)),
                new VertexPositionColorTexture(this.pos, Color.White, new Vector2(0, 1)),
                new VertexPositionColorTexture(this.pos, Color.White, new Vector2(1, 1)),
            };
            this.indices = new short[] { 
                0, 1, 2,
                2, 1, 3
            };
        }

        /// <summary>
        /// Thresholds are cumulative because time is never reset between phases: with growing 1,
        /// max-size 2 and exploding 0.5, the bubble reaches MaxSize at 1, bursts at 3 and finishes
        /// at 3.5. Each call makes at most one transition, so a large step still passes through
        /// every phase on later calls.
        /// </summary>
        public void Update(float deltaTime)
        {
            switch (this.state)
            {
                case BubbleState.Growing:
                    this.time += deltaTime;
                    if (this.time >= this.system.Desc.BubbleGrowingTime)
                        this.state = BubbleState.MaxSize;
                    break;
                case BubbleState.MaxSize:
                    this.time += deltaTime;
                    if (this.time >= this.system.Desc.BubbleGrowingTime + this.system.Desc.BubbleMaxSizeTime)
                    {
                        // Reached only from MaxSize, so the particle burst is launched once per
                        // bubble life, before the phase changes.
                        this.ExplodeBubble();
                        this.state = BubbleState.Exploding;
                    }
                    break;
                case BubbleState.Exploding:
                    this.time += deltaTime;
                    if (this.time >= this.system.Desc.BubbleGrowingTime + this.system.Desc.BubbleMaxSizeTime +
                        this.system.Desc.BubbleExplodingTime)
                        this.state = BubbleState.Finished;
                    break;
            }
        }

        /// <summary>
        /// Corners are refreshed first so the quad matches the current radius and phase; the
        /// texture is set per bubble because bursting ones use the exploding texture.
        /// </summary>
        public void Render(float deltaTime)
        {
            this.UpdateVertices();
            switch (this.state)
            { 
                case BubbleState.Exploding:
                    this.system.Renderer.Texture = this.system.ExplodingTexture;
                    break;
                default:
                    this.system.Renderer.Texture = this.system.BubbleTexture;
                    break;
            }
            this.system.Renderer.DrawIndexedListTriangles(this.vertices, 0, 4, this.indices, 0, 2);
        }
        public void DebugRender(DrawHelper drawer)
        {
            // Outlines the unscaled radius with an 8-segment circle around the Z axis, so the
            // exploding scale applied to the quad is not shown.
            drawer.DrawCircle(this.pos, Vector3.UnitZ, this.Radius, 8, Color.Red);
        }

        /// <summary>
        /// Takes the next particle system in the shared ring and only restarts it at this bubble's
        /// position when the manager does not already hold it; otherwise this burst adds no
        /// particles.
        /// </summary>
        private void ExplodeBubble()
        {
            ParticleSystem partSys = this.system.GetNextFreeParticleSystem();
            if (partSys != null && !this.system.ParticlesSystemManager.ExistsParticleSystem(partSys))
            {
                partSys.Restart(Matrix.CreateTranslation(this.pos));
                this.system.ParticlesSystemManager.AddParticleSystem(partSys);
            }
        }
        /// <summary>
        /// Builds an axis-aligned square whose side is twice the radius, centred on the position at
        /// the bubble's Z; while exploding, the radius is multiplied by BubbleExplodingScale.
        /// </summary>
        private void UpdateVertices()
        {
            float radius = this.Radius;
            if (this.state == BubbleState.Exploding)
                radius *= system.Desc.BubbleExplodingScale;
            this.vertices[0].Position = this.pos + new Vector3(-radius, -radius, 0);
            this.vertices[1].Position = this.pos + new Vector3(radius, -radius, 0);
            this.vertices[2].Position = this.pos + new Vector3(-radius, radius, 0);
            this.vertices[3].Position = this.pos + new Vector3(radius, radius, 0);
        }
    }
}
