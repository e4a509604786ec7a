using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using EcoFishSetupInfo;
using Shared.Graphics;

namespace Graphics
{
    /// <summary>
    /// A fish or an enemy as drawn: the parts of its render descriptor hang from it as from the
    /// root bone of a skeleton, and are drawn through a shared MegaTextureBatch. Callers set the
    /// camera, the blend state and flush the batch; Render only queues the geometry.
    /// </summary>
    public class Character : IBone
    {
        /// <summary>
        /// Shield disc: how much bigger than the character it is, and how many slices it has.
        /// </summary>
        public const float ShieldSizeFactor = 0.75f;
        public const int ShieldNumDivisions = 24;
        public const float ShieldAlpha = 0.35f;

        #region Members

        private GraphicsDevice graphics;
        private ContentManager content;
        private MegaTextureBatch batchRender;
        private ParticleSystemManager particleSystemMgr;
        private CharacterRenderDesc desc;

        private List<CharacterPart> parts = new List<CharacterPart>();
        private List<CharacterParticleSystem> particleSystems = new List<CharacterParticleSystem>();

        private Matrix transform = Matrix.Identity;
        private Vector3 velocity;

        private bool active = true;
        private bool visible = true;
        private float scale = 1.0f;
        private Color tint;

        // Trail: a ring of past transforms, newest at trailHead.
        private Matrix[] trailStamps;
        private int trailHead;
        private int numTrailStamps;
        private float timeSinceLastTrailStamp;

        private VertexPositionColorTexture[] shieldVertices;
        private short[] shieldIndices;

        #endregion

        #region Properties

        public GraphicsDevice Graphics { get { return graphics; } }
        public ContentManager Content { get { return content; } }
        public MegaTextureBatch BatchRender { get { return batchRender; } }
        public ParticleSystemManager ParticleSystemMgr { get { return particleSystemMgr; } }
        public List<CharacterPart> Parts { get { return parts; } }

        public Matrix LocalTransform { get { return transform; } }
        public Matrix Transform { get { return transform; } }
        public Vector3 Pos { get { return transform.Translation; } }
        public Vector3 Vel { get { return velocity; } }

        public Color LightingColor { get { return desc.LightingColor; } }

        /// <summary>
        /// Keeps the character's up side on the upper half of the screen (world -Y), mirroring it
        /// instead of letting it swim upside down.
        /// </summary>
        public bool AlwaysLookUp { get; set; }

        /// <summary>
        /// Draws the fading copies of past frames the descriptor's trail asks for.
        /// </summary>
        public bool EnableTrailRendering { get; set; }

        public bool RenderShield { get; set; }

        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public Color Tint
        {
            get { return tint; }
            set
            {
                tint = value;
                foreach (CharacterPart part in parts)
                    part.UpdateTint();
            }
        }

        public bool Active
        {
            get { return active; }
            set
            {
                active = value;
                foreach (CharacterPart part in parts)
                    part.Active = value;
                foreach (CharacterParticleSystem system in particleSystems)
                    system.ParticleSystem.Active = value;
            }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                foreach (CharacterPart part in parts)
                    part.Visible = value;
                foreach (CharacterParticleSystem system in particleSystems)
                    system.ParticleSystem.Visible = value;
            }
        }

        #endregion

        public Character(GraphicsDevice graphics, ContentManager content, MegaTextureBatch batchRender,
            ParticleSystemManager particleSystemMgr, CharacterRenderDesc desc)
        {
            this.graphics = graphics;
            this.content = content;
            this.batchRender = batchRender;
            this.particleSystemMgr = particleSystemMgr;
            this.desc = desc;
            this.tint = desc.Tint;

            EnableTrailRendering = true;

            foreach (CharacterRenderPartDesc partDesc in desc.Parts)
            {
                AddRenderPart(partDesc);
            }

            // As for the parts, systems above the current detail level are left out.
            foreach (CharacterParticleSystemDesc systemDesc in desc.ParticleSystems)
            {
                if (systemDesc.LevelOfDetail <= (int)GraphicsSettings.GraphicsDetailLevel)
                    particleSystems.Add(new CharacterParticleSystem(this, systemDesc, particleSystemMgr));
            }

            trailStamps = new Matrix[Math.Max(1, desc.TrailDesc.NumTrailStampsRecord)];
        }

        /// <summary>
        /// Adds a part (e.g. a hat or a face item) on top of the descriptor's ones.
        /// </summary>
        public void AddRenderPart(CharacterRenderPartDesc partDesc)
        {
            parts.Add(new CharacterPart(this, partDesc, particleSystemMgr));
        }

        public void Reset()
        {
            foreach (CharacterPart part in parts)
                part.Reset();
            foreach (CharacterParticleSystem system in particleSystems)
                system.Reset(particleSystemMgr);

            numTrailStamps = 0;
            timeSinceLastTrailStamp = 0.0f;
        }

        /// <summary>
        /// Places the character at pos, its X axis along dir and its Y axis along up, then moves
        /// the parts after it.
        /// </summary>
        public void Update(float deltaTime, Vector3 pos, Vector3 dir, Vector3 up)
        {
            Vector3 lastPos = Pos;

            if (AlwaysLookUp && up.Y > 0.0f)
                up = -up;

            Matrix rotation = Matrix.Identity;
            rotation.Right = dir;
            rotation.Up = up;
            rotation.Backward = Vector3.Cross(dir, up);
            transform = Matrix.CreateScale(scale) * rotation;
            transform.Translation = pos;

            if (deltaTime > 0.0001f)
                velocity = (Pos - lastPos) * (1.0f / deltaTime);

            foreach (CharacterPart part in parts)
                part.Update(deltaTime);
            foreach (CharacterParticleSystem system in particleSystems)
                system.Update(deltaTime);

            UpdateTrail(deltaTime);
        }

        private void UpdateTrail(float deltaTime)
        {
            timeSinceLastTrailStamp += deltaTime;
            if (numTrailStamps == 0 || timeSinceLastTrailStamp >= desc.TrailDesc.TimeBetweenTrailStamps)
            {
                trailHead = (trailHead + 1) % trailStamps.Length;
                trailStamps[trailHead] = transform;
                numTrailStamps = Math.Min(numTrailStamps + 1, trailStamps.Length);
                timeSinceLastTrailStamp = 0.0f;
            }
        }

        /// <summary>
        /// Makes the part animations run faster, e.g. while the character moves.
        /// </summary>
        public void SetAnimationSpeedUp(bool speedUp)
        {
            foreach (CharacterPart part in parts)
                part.Animation.SpeedUp = speedUp;
        }

        /// <summary>
        /// Shows the textures of the given animation on every part; parts without one show
        /// their default texture.
        /// </summary>
        public void SetCurrentAnimation(TextureAnimationType animation)
        {
            foreach (CharacterPart part in parts)
                part.SetCurrentAnimation(animation);
        }

        public void Render(float deltaTime, BaseCamera camera)
        {
            // An inactive character (a dead enemy, a killed player) is not drawn.
            if (!visible || !active)
                return;

            if (EnableTrailRendering && desc.TrailDesc.RenderTrail)
                RenderTrail();

            batchRender.Alpha = 1.0f;
            foreach (CharacterPart part in parts)
                part.Render(deltaTime);

            if (RenderShield)
                RenderShieldDisc();

            batchRender.Alpha = 1.0f;
        }

        /// <summary>
        /// Draws the parts again where the character was some time ago, each copy fainter than
        /// the one before.
        /// </summary>
        private void RenderTrail()
        {
            CharacterTrailRenderDesc trail = desc.TrailDesc;
            if (trail.TimeBetweenTrailStamps <= 0.0f)
                return;

            Matrix invTransform = Matrix.Invert(transform);
            int step = Math.Max(1, (int)Math.Round(trail.TimeBetweenRenderTrailStamps / trail.TimeBetweenTrailStamps));
            float alpha = trail.TrailInitialAlpha;
            for (int i = 1; i <= trail.NumTrailStampsRender; i++)
            {
                int back = i * step;
                if (back >= numTrailStamps)
                    break;

                int index = (trailHead - back + trailStamps.Length) % trailStamps.Length;
                Matrix offset = invTransform * trailStamps[index];
                foreach (CharacterPart part in parts)
                    part.Render(offset, alpha);

                alpha *= trail.TrailStampAlphaFactor;
            }
        }

        /// <summary>
        /// A faint disc in the lighting colour around the character.
        /// </summary>
        private void RenderShieldDisc()
        {
            if (shieldVertices == null)
            {
                shieldVertices = new VertexPositionColorTexture[ShieldNumDivisions + 1];
                shieldIndices = new short[3 * ShieldNumDivisions];
                for (int i = 0; i < ShieldNumDivisions; i++)
                {
                    shieldIndices[3 * i + 0] = 0;
                    shieldIndices[3 * i + 1] = (short)(1 + i);
                    shieldIndices[3 * i + 2] = (short)(1 + (i + 1) % ShieldNumDivisions);
                }
            }

            float radius = 0.0f;
            foreach (CharacterPart part in parts)
            {
                Vector3 offset = part.Pos - Pos;
                radius = Math.Max(radius, offset.Length() + 0.5f * part.Size.Length());
            }
            radius *= (1.0f + ShieldSizeFactor);

            Color color = desc.LightingColor;
            shieldVertices[0] = new VertexPositionColorTexture(Pos, color, new Vector2(0.5f, 0.5f));
            for (int i = 0; i < ShieldNumDivisions; i++)
            {
                float angle = MathHelper.TwoPi * i / ShieldNumDivisions;
                Vector3 p = Pos + radius * new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0.0f);
                shieldVertices[1 + i] = new VertexPositionColorTexture(p, color, new Vector2(0.5f, 0.5f));
            }

            batchRender.World = Matrix.Identity;
            batchRender.Texture = null;
            batchRender.DiffuseColor = Vector3.One;
            batchRender.Alpha = ShieldAlpha;
            batchRender.DrawIndexedListTriangles(shieldVertices, 0, shieldVertices.Length, shieldIndices, 0, ShieldNumDivisions);
        }

        public void DebugRender(DrawHelper drawer)
        {
            foreach (CharacterPart part in parts)
                part.DebugRender(drawer);
            foreach (CharacterParticleSystem system in particleSystems)
                system.DebugRender(drawer);
        }
    }
}
