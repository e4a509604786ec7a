/*
 * Keeps a fixed number of background fairies alive inside a rectangle from the level description,
 * drawn with additive blending. UpdateDesc builds the fairy array with random positions and random
 * starting lifetimes, then builds quad geometry sized to that array. Update advances each fairy
 * and respawns any that reach Dead. Render draws them and then restores the previous blend state.
 * Each fairy is constructed with this layer, which exposes the device, batch and Random to it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EcoFishSetupInfo;
using Shared.Graphics;

namespace Graphics.Background {
    public class BackgroundFairiesLayer : BackgroundElemBase {
        private BackgroundFairy[] fairies;

        private VertexPositionColorTexture[] vertices;
        private short[] indices;
        
        public override LevelBackgroundElementType Type {
            get { return LevelBackgroundElementType.FairiesLayer; }
        }

        public GraphicsDevice Graphics {
            get { return background.Graphics; }
        }

        public MegaTextureBatch Renderer {
            get { return background.Batch; }
        }

        public System.Random Rand {
            get { return rand; }
        }

        private System.Random rand = new System.Random();

        public BackgroundFairiesLayer(LevelBackground background, LevelBackgroundElementDesc desc)
            : base(background, desc) {
            // Building the fairies here means Update and Render never see a null array before the
            // first description change.
            UpdateDesc(desc);
        }

        public override void UnloadContent() {
            fairies = null;
            vertices = null;
            indices = null;
            base.UnloadContent();
        }

        public override void Update(float dt) {
            for (int i = 0; i < fairies.Length; ++i) {
                fairies[i].Update(dt);

                // A dead fairy is reset in place rather than replaced, so the array length and the
                // geometry built for it stay valid.
                if (fairies[i].CurrState == BackgroundFairy.State.Dead)
                    ResetFairy(fairies[i]);
            }
        }

        public override void Render(float dt, bool contaminated) {
            // The contaminated pass draws nothing for this layer.
            if (contaminated)
                return;

            // Flushing first sends geometry already queued under the caller's blend state before
            // Additive is set. The second flush sends the fairies while Additive is still active,
            // before the old state is restored.
            Renderer.Flush();
            
            BlendState prevState = this.Graphics.BlendState;
            this.Graphics.BlendState = BlendState.Additive;

            Renderer.DiffuseColor = new Vector3(1.0f, 1.0f, 1.0f);
            Renderer.World = Matrix.Identity;
            Renderer.Texture = textureNormal;
            for (int i = 0; i < fairies.Length; ++i) {
                fairies[i].Render();
            }
            Renderer.Flush();
            
            this.Graphics.BlendState = prevState;
        }

        public override void DebugRender(DrawHelper drawer) {
            base.DebugRender(drawer);
        }

        public override void UpdateDesc(LevelBackgroundElementDesc desc) {
            fairies = new BackgroundFairy[desc.FairiesLayerNumFairies];

            for (int i = 0; i < desc.FairiesLayerNumFairies; ++i) {
                float x = desc.FairiesLayerLivingArea.X + (float)rand.NextDouble() * desc.FairiesLayerLivingArea.Width;
                float y = desc.FairiesLayerLivingArea.Y + (float)rand.NextDouble() * desc.FairiesLayerLivingArea.Height;
                // Random lifetimes in [0, FairiesLayerMaxLifeTime) spread out the first deaths, so
                // the fairies do not all respawn on the same frame.
                float lifeTime = (float)rand.NextDouble() * desc.FairiesLayerMaxLifeTime;

                fairies[i] = new BackgroundFairy(this);
                fairies[i].Reset(new Vector3(x, y, desc.Z), new Vector3(0, -desc.FairiesLayerVelocity, 0), lifeTime);
            }

            CreateGraphicsStuff();

            base.UpdateDesc(desc);
        }

        private void CreateGraphicsStuff() {
            // Each fairy gets one quad of four vertices, drawn as two triangles of six indices.
            int numVertices = 4 * fairies.Length;
            int numIndices = 6 * fairies.Length;

            vertices = new VertexPositionColorTexture[numVertices];
            for (int i = 0; i < fairies.Length; ++i) {
                // Only texture coordinates are fixed here. Positions stay at zero in this class.
                vertices[4 * i + 0] = new VertexPositionColorTexture(Vector3.Zero, Color.White, new Vector2(0, 0));
                vertices[4 * i + 1] = new VertexPositionColorTexture(Vector3.Zero, Color.White, new Vector2(1, 0));
                vertices[4 * i + 2] = new VertexPositionColorTexture(Vector3.Zero, Color.White, new Vector2(0, 1));
                vertices[4 * i + 3] = new VertexPositionColorTexture(Vector3.Zero, Color.White, new Vector2(1, 1));
            }

            // Indices are shorts, so 4*i+3 must stay below 32768, which allows at most 8192
            // fairies.
            indices = new short[numIndices];
            for (int i = 0; i < fairies.Length; ++i) {
                indices[6 * i + 0] = (short)(4 * i + 0);
                indices[6 * i + 1] = (short)(4 * i + 1);
                indices[6 * i + 2] = (short)(4 * i + 2);
                indices[6 * i + 3] = (short)(4 * i + 1);
                indices[6 * i + 4] = (short)(4 * i + 2);
                indices[6 * i + 5] = (short)(4 * i + 3);
            }
        }

        // resets fairys when they are dead - area is still based on description
        private void ResetFairy(BackgroundFairy fairy) {
            float x = desc.FairiesLayerLivingArea.X + (float)rand.NextDouble() * desc.FairiesLayerLivingArea.Width;
            float y = desc.FairiesLayerLivingArea.Y + (float)rand.NextDouble() * desc.FairiesLayerLivingArea.Height;
            // Adds vertical jitter of up to ±10% of the height. With Y=0 and Height=100, y falls
            // in [-10, 110), so a respawned fairy can start slightly outside the area.
            y += (2.0f * (float)rand.NextDouble() - 1.0f)*(0.1f*desc.FairiesLayerLivingArea.Height);

            // Unlike the first spawn in UpdateDesc, no lifetime is passed here.
            fairy.Reset(new Vector3(x, y, desc.Z), new Vector3(0, -desc.FairiesLayerVelocity, 0));
        }
    }
}
