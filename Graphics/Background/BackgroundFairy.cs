/*
 * Animates one background sprite quad. It drifts at a constant velocity, fades in, and stays at
 * full layer alpha until it is too old or reaches the top of the living area. It then fades out
 * and finally sits in Dead. Update advances the clock, the position and the state, and Render
 * rebuilds the quad around the current position and draws it with an alpha derived from the state
 * and fadingTimer. All timing, size and alpha values come from layer.Desc, and an instance is
 * reused through Reset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared;
using EcoFishSetupInfo;
namespace Graphics.Background
{
    public class BackgroundFairy
    {
        /// <summary>
        /// States advance only in declaration order, FadingIn to Normal to FadingOut to Dead; Dead
        /// is terminal until Reset.
        /// </summary>
        public enum State
        {
            FadingIn,
            Normal,
            FadingOut,
            Dead,
        }

        private BackgroundFairiesLayer layer;

        private Vector3 pos = Vector3.Zero;
        private Vector3 vel = Vector3.Zero;
        private float time = 0;
        /// <summary>
        /// Counts seconds spent in the current fade phase only. It is zeroed on entering FadingOut
        /// so the fade-out starts from full alpha.
        /// </summary>
        private float fadingTimer = 0;
        private State state = State.FadingIn;

        /// <summary>
        /// Texture coordinates are fixed once in CreateGraphicsStuff, while corner positions are
        /// rewritten on every Render.
        /// </summary>
        private VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[4];
        private short[] indices = new short[6];

        public float Time
        {
            get
            {
                return time;
            }
        }
        
        public State CurrState
        {
            get
            {
                return state;
            }
        }

        public Vector3 Pos
        {
            get
            {
                return pos;
            }
        }

        public Vector3 Vel
        {
            get
            {
                return vel;
            }
        }

        public BackgroundFairy(BackgroundFairiesLayer layer)
        {
            this.layer = layer;
            CreateGraphicsStuff();
        }

        public void Reset(Vector3 pos, Vector3 vel)
        {
            this.pos = pos;
            this.vel = vel;
            this.time = 0;
            this.fadingTimer = 0;
            this.state = State.FadingIn;
        }

        /// <summary>
        /// Starts directly in Normal with an already elapsed lifetime, skipping the fade-in. A time
        /// at or past FairiesLayerMaxLifeTime makes the next Update start the fade-out.
        /// </summary>
        public void Reset(Vector3 pos, Vector3 vel, float time)
        {
            this.pos = pos;
            this.vel = vel;
            this.time = time;
            this.fadingTimer = 0;
            this.state = State.Normal;
        }

        /// <summary>
        /// Corner positions here are placeholders at the construction-time position; UpdateVertices
        /// places them before every draw. The two triangles are 0-1-2 and 1-2-3, covering the quad.
        /// </summary>
        private void CreateGraphicsStuff()
        {
            vertices[0] = new VertexPositionColorTexture(pos, Color.White, new Vector2(0, 0));
            vertices[1] = new VertexPositionColorTexture(pos, Color.White, new Vector2(1, 0));
            vertices[2] = new VertexPositionColorTexture(pos, Color.White, new Vector2(0, 1));
            vertices[3] = new VertexPositionColorTexture(pos, Color.White, new Vector2(1, 1));
            
            indices[0] = 0;
            indices[1] = 1;
            indices[2] = 2;
            indices[3] = 1;
            indices[4] = 2;
            indices[5] = 3;
        }

        public void Update(float deltaTime)
        {
            time += deltaTime;

            // Position is integrated before the state switch, so the living-area check in Normal
            // sees the position after this step.
            pos = pos + vel * deltaTime;

            switch (state)
            {
                case State.FadingIn:
                    fadingTimer += deltaTime;
                    // With FadeInTime 2 and deltaTime 0.5, the fourth Update brings fadingTimer to
                    // 2 and switches to Normal.
                    if (fadingTimer >= layer.Desc.FairiesLayerFadeInTime)
                        state = State.Normal;
                    break;
                case State.Normal:
                    // Leaving by age or by the top edge is tested only in Normal, so a fairy still
                    // fading in keeps fading in even above the area.
                    if (time >= layer.Desc.FairiesLayerMaxLifeTime || pos.Y <= layer.Desc.FairiesLayerLivingArea.Top)
                    {
                        fadingTimer = 0;
                        state = State.FadingOut;
                    }
                    break;
                case State.FadingOut:
                    fadingTimer += deltaTime;
                    if (fadingTimer >= layer.Desc.FairiesLayerFadeOutTime)
                        state = State.Dead;
                    break;
                case State.Dead:
                    break;
                default:
                    break;
                    
            }

            
        }

        public void Render()
        {
            UpdateVertices();

            float alpha = layer.Desc.FairiesLayerAlpha;
            if (state == State.FadingIn)
            {
                // With FadeInTime 2, fadingTimer 0.5 and FairiesLayerAlpha 0.8, the percentage is
                // 0.25 and alpha is 0.2.
                float percentage = fadingTimer / layer.Desc.FairiesLayerFadeInTime;
                alpha = percentage * layer.Desc.FairiesLayerAlpha;
            }
            else if (state == State.FadingOut)
            {
                float percentage = fadingTimer / layer.Desc.FairiesLayerFadeOutTime;
                // Mirrors the fade-in: with FadeOutTime 1, fadingTimer 0.25 and layer alpha 0.8,
                // alpha is 0.75 × 0.8 = 0.6.
                alpha = (1 - percentage) * layer.Desc.FairiesLayerAlpha;
            }
            else if (state == State.Dead)
            {
                alpha = 0;
            }

            layer.Renderer.Alpha = alpha;
            // The colour is scaled by the same alpha, so a fading quad also darkens toward black.
            layer.Renderer.DiffuseColor = new Vector3(alpha, alpha, alpha);
            layer.Renderer.DrawIndexedListTriangles(vertices, 0, 4, indices, 0, 2);
        }

        private void UpdateVertices()
        {
            // Centres the quad on pos in the XY plane with the layer's Size; Size (4, 2) puts the
            // corners at ±2 in X and ±1 in Y.
            Vector2 halfSize = 0.5f * layer.Desc.Size;
            vertices[0].Position = pos + new Vector3(-halfSize.X, -halfSize.Y, 0);
            vertices[1].Position = pos + new Vector3(halfSize.X, -halfSize.Y, 0);
            vertices[2].Position = pos + new Vector3(-halfSize.X, halfSize.Y, 0);
            vertices[3].Position = pos + new Vector3(halfSize.X, halfSize.Y, 0);
        }       
    }
}
