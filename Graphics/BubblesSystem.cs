/*
 * Spawns, updates and draws bubbles at random points inside a rectangle, reusing pooled Bubble
 * instances and a ring of cached particle systems for their bursts. Init must run first: it stores
 * the shared renderer, particle manager and settings, loads both textures, registers them with the
 * renderer's mega texture, and sizes both pools from the timing settings. Update emits at most one
 * bubble per creation period and drops finished ones from the live list, while Render and
 * DebugRender walk that list. Bubbles call back into this class for settings, textures, the
 * renderer and particle systems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Shared.Graphics;
using Shared.Particles;
using EcoFishSetupInfo;
using Shared.ResourceManagement;
using Shared.Utils;

namespace Graphics
{
    public class BubblesSystem
    {
        /// <summary>
        /// Upper bound on how many particle systems are cached.
        /// </summary>
        public const int MaxParticleSystemsCached = 20;
        public const int MaxBubblesCached = 50;
        public const float BubblesZ = 0f;

        /// <summary>
        /// Multiplier applied to both pool size estimates to leave slack above the computed count.
        /// </summary>
        private const float SafetyMarginFactor = 1.2f;

        private GraphicsDevice graphics;

        private MegaTextureBatch renderer;

        private BubblesSystemDesc desc;

        private ParticleSystemManager partsSystemManager;

        /// <summary>
        /// Spawn area in X/Y; its position and size also seed the random generator.
        /// </summary>
        private Rectangle rect;

        private Texture2D texture;

        private Texture2D explodingTexture;

        private Random rand;

        /// <summary>
        /// Time accumulated toward the next spawn; whatever exceeds a period carries over.
        /// </summary>
        private float timeSinceLastBubble;

        public GraphicsDevice Graphics
        {
            get
            {
                return this.graphics;
            }
        }

        public ParticleSystemManager ParticlesSystemManager
        {
            get
            {
                return this.partsSystemManager;
            }
        }

        public MegaTextureBatch Renderer
        {
            get
            {
                return this.renderer;
            }
        }

        public BubblesSystemDesc Desc
        {
            get
            {
                return this.desc;
            }
        }

        public Texture2D BubbleTexture
        {
            get
            {
                return this.texture;
            }
        }

        public Texture2D ExplodingTexture
        {
            get
            {
                return this.explodingTexture;
            }
        }

        /// <summary>
        /// Bubbles currently alive; a bubble leaves this list on the Update where it reaches
        /// Finished but stays in the pool.
        /// </summary>
        private List<Bubble> bubbles = new List<Bubble>();

        /// <summary>
        /// Fixed ring handed out in order by GetNextFreeParticleSystem; stays null when the named
        /// particle system description is not found.
        /// </summary>
        private ParticleSystem[] cachedParticleSystems;

        /// <summary>
        /// Ring cursor, kept within the array length by the modulo step.
        /// </summary>
        private int nextCachedPartsSystem;

        /// <summary>
        /// Bubble pool; grows by one entry whenever every entry is still in use.
        /// </summary>
        private Bubble[] cachedBubbles;

        private int nextCachedBubble;

        public BubblesSystem() { }

        public void Init(GraphicsDevice graphics, ContentManager content,
            MegaTextureBatch renderer, ParticleSystemManager partsSystemManager,
            BubblesSystemDesc desc, Rectangle rect)
        {
            this.graphics = graphics;
            this.renderer = renderer;
            this.partsSystemManager = partsSystemManager;
            this.desc = desc;
            this.rect = rect;

            // Seeding from the rectangle makes the spawn sequence repeatable for the same area.
            this.rand = new Random(rect.X + rect.Y + rect.Width + rect.Height);

            this.texture = null;
            this.explodingTexture = null;
            // Each texture comes from the shared texture manager when it already holds that name,
            // otherwise from the content pipeline; a blank name leaves that texture null.
            try
            {
                if (!StringUtils.IsNullOrWhiteSpace(desc.LavaBubblesTexture))
                {
                    if (TexturesManager.Instance.TextureAvailable(desc.LavaBubblesTexture))
                    {
                        this.texture = TexturesManager.Instance[desc.LavaBubblesTexture];
                    }
                    else
                    {
                        this.texture = content.Load<Texture2D>(desc.LavaBubblesTexture);
                    }
                }

                if (!StringUtils.IsNullOrWhiteSpace(desc.LavaBubblesExplodingTexture))
                {
                    if (TexturesManager.Instance.TextureAvailable(desc.LavaBubblesExplodingTexture))
                    {
                        this.explodingTexture = TexturesManager.Instance[desc.LavaBubblesExplodingTexture];
                    }
                    else
                    {
                        this.explodingTexture = content.Load<Texture2D>(desc.LavaBubblesExplodingTexture);
                    }
                }
            }
            catch (Exception)
            {
                this.texture = null;
            }
            // Both textures are added to the renderer's mega texture before any bubble draws with
            // them.
            renderer.MegaTexture.AddTexture(texture);
            renderer.MegaTexture.AddTexture(explodingTexture);

            // Must follow the desc assignment above, since both pool sizes are derived from its
            // timings.
            this.CreateCachedBubbles();
            this.CreateCachedParticleSystems();
        }

        public void UnloadResources()
        {
            if (this.cachedParticleSystems != null)
            {
                for (int i = 0; i < this.cachedParticleSystems.Length; i++)
                    this.cachedParticleSystems[i] = null;
            }
            this.cachedParticleSystems = null;
            this.texture = null;
            this.desc = null;
            this.partsSystemManager = null;
            this.renderer = null;
            this.graphics = null;
        }

        /// <summary>
        /// Sizes the ring so particle systems launched within one system-plus-particle lifetime get
        /// their own slots. For example, a total lifetime of 3 and a creation period of 1 give 3 ×
        /// 1.2 = 3.6, rounded up to 4, then raised to 5 because it is below 5; the cap of 20 is
        /// applied before that step.
        /// </summary>
        private void CreateCachedParticleSystems()
        {
            ParticleSystemDesc pDesc = ParticleSystemDescManager.Instance.GetParticleSystemDesc(
                this.desc.LavaBubblesParticleSystemName);
            if (pDesc != null)
            {
                float totalLifeTime = pDesc.SystemLifeTime + pDesc.ParticlesLifeTime;
                float numSystemsToCache = totalLifeTime / desc.BubbleCreationPeriod;
                numSystemsToCache *= SafetyMarginFactor;
                int intNumSystemsToCache = (int)Math.Ceiling(numSystemsToCache);
                // Safey bounds
                intNumSystemsToCache = Math.Min(intNumSystemsToCache, MaxParticleSystemsCached);
                if (intNumSystemsToCache < 5)
                    intNumSystemsToCache++;

                this.cachedParticleSystems = new ParticleSystem[intNumSystemsToCache];
                for (int i = 0; i < intNumSystemsToCache; i++)
                {
                    // Each entry is created through the manager with an identity transform and
                    // then tinted; Restart positions it later, when a bubble bursts.
                    this.cachedParticleSystems[i] = this.partsSystemManager.CacheParticleSystem(
                        pDesc, Matrix.Identity);
                    this.cachedParticleSystems[i].Tint = desc.LavaBubblesParticleSystemTint;
                }
            }
        }

        /// <summary>
        /// Only the growing time is counted here, even though a bubble stays alive through its
        /// max-size and exploding phases too. If the pool is smaller than the live count, it grows
        /// on demand.
        /// </summary>
        private void CreateCachedBubbles()
        {
            // With a growing time of 2 and a period of 0.5, the pool starts at ceil(4 × 1.2) = 5;
            // a growing time of zero gives an empty pool, which GetNextFreeCachedBubble then
            // extends one bubble at a time.
            float growingTime = this.desc.BubbleGrowingTime;
            // Calculate how many bubbles we need
            float numBubblesToCache = growingTime / desc.BubbleCreationPeriod;
            numBubblesToCache *= SafetyMarginFactor;
            int intNumBubblesToCache = (int)Math.Ceiling(numBubblesToCache);

            // Create Bubbles
            this.cachedBubbles = new Bubble[intNumBubblesToCache];
            for (int i = 0; i < intNumBubblesToCache; i++)
                this.cachedBubbles[i] = new Bubble(Vector3.Zero, this);
        }

        /// <summary>
        /// At most one bubble spawns per call even if several periods have passed; subtracting one
        /// period keeps the surplus. With a period of 0.5 and 1.2 accumulated, one bubble spawns
        /// now and 0.7 carries over, so the next call spawns again.
        /// </summary>
        public void Update(float deltaTime)
        {
            this.timeSinceLastBubble += deltaTime;
            if (this.timeSinceLastBubble >= this.desc.BubbleCreationPeriod)
            {
                this.CreateBubble();
                this.timeSinceLastBubble -= this.desc.BubbleCreationPeriod;
            }

            // Walking backwards lets RemoveAt drop finished bubbles without skipping the element
            // that shifts into the freed index.
            for (int i = this.bubbles.Count - 1; i >= 0; i--)
            {
                this.bubbles[i].Update(deltaTime);
                if (this.bubbles[i].Finished)
                    this.bubbles.RemoveAt(i);
            }
        }

        /// <summary>
        /// Sets the shared renderer state once for all bubbles; each bubble still overrides the
        /// texture for its own phase.
        /// </summary>
        public void Render(float deltaTime)
        {
            this.renderer.DiffuseColor = new Vector3(1f, 1f, 1f);
            this.renderer.Alpha = 1.0f;
            this.renderer.World = Matrix.Identity;
            this.renderer.Texture = this.texture;
            for (int i = 0; i < this.bubbles.Count; i++)
                this.bubbles[i].Render(deltaTime);
        }

        public void DebugRender(DrawHelper drawer)
        {
            for (int i = 0; i < this.bubbles.Count; i++)
                this.bubbles[i].DebugRender(drawer);
        }

        private void CreateBubble()
        {
            // First see if there is an empty place for the new bubble, so it does not collide too opportunely with another one
            float safetyFactor = 4.0f;
            // The threshold of 4·r² equals a distance of 2·r, so two full-size bubbles would at
            // most touch; comparing squared distances avoids square roots.
            float safeRadiusSafetyDistSq = safetyFactor * (this.desc.MaxBubbleRadius * this.desc.MaxBubbleRadius);
            // Try with 10 pos
            for (int i = 0; i < 10; i++)
            {
                // Coordinates are truncated to whole units inside the rectangle, and every
                // candidate lies at Z 0.
                int spawnX = this.rect.X + (int)((float)rand.NextDouble() * this.rect.Width);
                int spawnY = this.rect.Y + (int)((float)rand.NextDouble() * this.rect.Height);
                Vector3 potentialPos = new Vector3(spawnX, spawnY, 0);
                // Stays at float.MaxValue when no bubble is alive, so the first candidate is then
                // always accepted.
                float closestDistSq = float.MaxValue;
                // FInd closest active bubble that could affect the chosen position
                for (int j = 0; j < this.bubbles.Count; j++)
                {
                    float distSq = Vector3.DistanceSquared(this.bubbles[j].Pos, potentialPos);
                    closestDistSq = Math.Min(closestDistSq, distSq);
                }
                // If none of the ten candidates is clear, no bubble is created, and Update still
                // consumes the period.
                if (closestDistSq >= safeRadiusSafetyDistSq)
                {
                    Bubble newBubble = this.GetNextFreeCachedBubble();
                    newBubble.Reset(potentialPos);
                    this.bubbles.Add(newBubble);
                    break;
                }
            }
        }

        /// <summary>
        /// Round-robin allocation that skips bubbles still active. When every slot is in use, a
        /// new bubble is appended to the pool.
        /// </summary>
        private Bubble GetNextFreeCachedBubble()
        {
            // Checks each slot once, starting at the cursor and advancing it past every slot
            // checked, so the next search resumes after the bubble returned.
            for (int i = 0; i < this.cachedBubbles.Length; i++)
            {
                Bubble candidate = this.cachedBubbles[this.nextCachedBubble];
                this.nextCachedBubble = (this.nextCachedBubble + 1) % this.cachedBubbles.Length;
                if (candidate.Finished)
                    return candidate;
            }
            // After a full pass the cursor is back where it began; the appended bubble is reached
            // through normal cycling on later searches.
            Bubble res = new Bubble(Vector3.Zero, this);
            Array.Resize(ref this.cachedBubbles, this.cachedBubbles.Length + 1);
            this.cachedBubbles[this.cachedBubbles.Length - 1] = res;
            return res;
        }

        /// <summary>
        /// Hands out entries strictly in ring order without checking whether one is still playing,
        /// since ExplodeBubble makes that check. Returns null when nothing was cached.
        /// </summary>
        internal ParticleSystem GetNextFreeParticleSystem()
        {
            ParticleSystem res = null;
            if (this.cachedParticleSystems != null && this.cachedParticleSystems.Length > 0)
            {
                res = this.cachedParticleSystems[this.nextCachedPartsSystem];
                this.nextCachedPartsSystem = (this.nextCachedPartsSystem + 1) % this.cachedParticleSystems.Length;
            }
            return res;
        }
    }
}
