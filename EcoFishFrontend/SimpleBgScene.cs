/*
 * Draws an animated menu background: a scrolling wave texture, three jumping fish and fixed top
 * and bottom overlay images drawn over them. LoadContent must run before Render, because it
 * creates the sprite batch, effect, textures, camera, particle manager and fishes that Render
 * uses. It sizes a canvas 1000 units wide and as tall as the window's aspect ratio allows, and
 * gives that canvas's camera and particle manager to every fish. Each Render call moves the wave
 * offset, resets any fish that has passed y = 0, then updates and draws the fish. UnloadContent
 * drops these references and unloads the particle manager.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Shared.Graphics;
using Shared.Utils;

using Graphics;
using EcoFishSetupInfo;

namespace EcoFishFrontend
{
    public class SimpleBgScene
    {
        protected GameSetupInfo setupInfo;
        protected Rectangle windowRect;

        /// <summary>
        /// Measured in texture widths per second, so at 0.25 the wave pattern repeats every 4
        /// seconds.
        /// </summary>
        public const float MovingWavesSpeed = 0.25f;
        public const float BackgroundFishesWidth = 1000f;
        /// <summary>
        /// MaxAngularVel is more negative than MinAngularVel, so the interpolation in
        /// ResetJumpingFish gives values from -0.707 down to -2.1.
        /// </summary>
        public const float MinAngularVel = -0.707f;
        public const float MaxAngularVel = -2.1f;
        public const float MinTimeToWait = 0.0f;
        public const float MaxTimeToWait = 4.0f;

        public const float MaxXDistanceForCenter = 300;
        public const float MinXDistanceInitialPos = 100;
        public const float MaxXDistanceInitialPos = 500;
        public const float MinXVelocity = 200;
        public const float MaxXVelocity = 300;
        public const float MinYVelocity = 200;
        public const float MaxYVelocity = 300;
        public const float InitialY = -150; 

        protected GraphicsDevice Graphics { get { return setupInfo.Graphics; } }
        protected ContentManager Content { get { return setupInfo.Content; } }
        protected SpriteBatch spriteBatch;

        protected BasicEffect effect;

        protected Texture2D backgroundTop;
        protected Texture2D backgroundBottom;
        protected Texture2D backgroundMovingWaves;

        protected ParticleSystemManager particleManager;
        protected OrthographicCamera camera;

        protected JumpingFish[] jumpingFishes;

        protected float movingWavesOffset = 0;
        protected Random random = new Random();

        public SimpleBgScene(GameSetupInfo setupInfo, Rectangle windowRect)
        {
            this.setupInfo = setupInfo;
            this.windowRect = windowRect;
        }

        public void LoadContent()
        {
            spriteBatch = new SpriteBatch(Graphics);
            effect = new BasicEffect(Graphics);

            effect.VertexColorEnabled = true;
            effect.TextureEnabled = true;

            effect.DiffuseColor = new Vector3(1f, 1f, 1f);
            effect.World = Matrix.Identity;

            backgroundTop = Content.Load<Texture2D>("Frontend/Background/header_menu");
            backgroundBottom = Content.Load<Texture2D>("Frontend/Background/footer_menu3");
            backgroundMovingWaves = Content.Load<Texture2D>("Frontend/Background/MovingWaves");

            //we want even vertical space
            float aspectRatio = (float)windowRect.Height / windowRect.Width;

            CanvasInfo canvas = new CanvasInfo();
            // Left is -500, so the canvas runs from x -500 to 500, centred on the camera's X of 0.
            canvas.Left = -0.5f * BackgroundFishesWidth;
            canvas.Top = 0;
            canvas.Width = BackgroundFishesWidth;
            canvas.Height = aspectRatio * BackgroundFishesWidth;

            CreateCamera(new Vector2(canvas.Width, canvas.Height));
            particleManager = new ParticleSystemManager(Graphics, Content, camera, canvas);

            // All three fishes share one particle manager and camera, so UnloadContent only has to
            // unload the manager once.
            jumpingFishes = new JumpingFish[3];
            jumpingFishes[0] = new JumpingFish(setupInfo, particleManager, camera, "player", false);
            jumpingFishes[1] = new JumpingFish(setupInfo, particleManager, camera, "Wanderer", false);
            jumpingFishes[2] = new JumpingFish(setupInfo, particleManager, camera, "Ping Pong", true);
        }

        public void UnloadContent()
        {
            backgroundTop = null;
            backgroundBottom = null;
            backgroundMovingWaves = null;
            spriteBatch = null;

            camera = null;
            
            // The null check lets UnloadContent run before LoadContent, or twice, without failing.
            if
                (particleManager != null)
                particleManager.UnloadContent();
            particleManager = null;

            jumpingFishes = null;
        }

        protected void CreateCamera(Vector2 cameraSize)
        {
            camera = new OrthographicCamera();
            // With the centre at minus half the height, the view covers y from -Height to 0. That
            // is why a fish past y = 0 is reset.
            camera.Center = new Vector3(0, -0.5f * cameraSize.Y, 0);
            camera.Up = new Vector3(0, -1f, 0);
            camera.Distance = BackgroundFishesWidth;
            camera.Direction = new Vector3(0, 0, -1f);
            camera.Width = cameraSize.X;
            camera.Height = cameraSize.Y;
        }

        public virtual void Render(float deltaTime)
        {
            // With depth testing off, layers stack in call order: waves first, then fishes, then
            // overlays.
            setupInfo.Graphics.DepthStencilState = DepthStencilState.None;

            RenderMovingBackground(deltaTime);
            RenderJumpingFishes(deltaTime);

            RenderBackgroundOverlaps(deltaTime);
        }

        protected virtual void RenderMovingBackground(float deltaTime)
        {
            // Wrapping keeps the offset near [0,1], and LinearWrap sampling makes U beyond 1
            // repeat. For example, 0.9 plus 0.25 times 0.5 gives 1.025, which wraps to 0.025.
            movingWavesOffset += MovingWavesSpeed * deltaTime;
            if (movingWavesOffset > 1)
            {
                movingWavesOffset %= 1;
            }

            float cameraWidth = camera.Width;
            float cameraHeight = camera.Height;

            // For a camera 562.5 units tall centred at -281.25, the quad runs from y -492.1875 to
            // -112.5.
            float yFactorOff = 0.375f;
            float albedoHeight = 0.675f;
            float cy = camera.Center.Y - yFactorOff * cameraHeight;
            float albedoPixelHeight = albedoHeight * cameraHeight;
            float cbx = camera.Center.X - 0.5f * cameraWidth;
            float cex = camera.Center.X + 0.5f * cameraWidth;
            float cby = cy;
            float cey = cy + albedoPixelHeight;

            // The vertices alternate bottom and top edges, left then right, so the triangle strip
            // makes two triangles covering the quad.
            VertexPositionColorTexture[] waterAlbedo = new VertexPositionColorTexture[]
            {
                new VertexPositionColorTexture(new Vector3(cbx, cey, 0f), Color.White, new Vector2(movingWavesOffset, 1f)),
                new VertexPositionColorTexture(new Vector3(cbx, cby, 0f), Color.White, new Vector2(movingWavesOffset, 0)),
                new VertexPositionColorTexture(new Vector3(cex, cey, 0f), Color.White, new Vector2(1f + movingWavesOffset, 1f)),
                new VertexPositionColorTexture(new Vector3(cex, cby, 0f), Color.White, new Vector2(1f + movingWavesOffset, 0))
            };

            Graphics.BlendState = BlendState.Opaque;

            // Culling is off, so the quad draws whatever its winding order.
            Graphics.RasterizerState = RasterizerState.CullNone;
            Graphics.SamplerStates[0] = SamplerState.LinearWrap;

            camera.SetBasicEffect(effect);
            effect.Texture = backgroundMovingWaves;
            effect.CurrentTechnique.Passes[0].Apply();
            Graphics.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleStrip, waterAlbedo, 0, 2);

            // Alpha blending is restored so the fishes drawn next blend correctly.
            Graphics.BlendState = BlendState.AlphaBlend;
        }

        protected virtual void RenderBackgroundOverlaps(float deltaTime)
        {
            spriteBatch.Begin();

            Rectangle top = windowRect;
            Rectangle bottom = windowRect;
            // For a 720-pixel window, the top image is 240 pixels tall. The bottom image is 281
            // pixels tall and starts at Y 440.
            top.Height /= 3; // top's height is 1/3 of the screen height

            float bottomHeightFactor = 0.390625f;

            bottom.Height = (int) (bottomHeightFactor * windowRect.Height);
            bottom.Y = windowRect.Height - bottom.Height + 1; // Add a pixel just in case it's the wrong colour

            spriteBatch.Draw(backgroundTop, top, Color.White);
            spriteBatch.Draw(backgroundBottom, bottom, Color.White);

            spriteBatch.End();
        }

        protected virtual void RenderJumpingFishes(float deltaTime)
        {
            foreach (JumpingFish jf in jumpingFishes)
            {
                // The reset happens before Update, so a fish reset this frame already moves from
                // its new state.
                if (jf.Pos.Y > 0)
                {
                    ResetJumpingFish(jf);
                }

                jf.Update(deltaTime);
                jf.Render(deltaTime);
            }
        }

        protected virtual void ResetJumpingFish(JumpingFish fish)
        {
            float angularVel = MinAngularVel + (float)random.NextDouble() * (MaxAngularVel - MinAngularVel);
            // The count covers every fish in the array, including the one being reset, whatever
            // its current state.
            float nFishesWaiting = 0;
            for (int i = 0; i < jumpingFishes.Length; i++)
            {
                if (jumpingFishes[i].CurrState == JumpingFish.State.Waiting)
                    nFishesWaiting+=1;
            }

            // The random wait is scaled by the number of waiting fishes. With two waiting and a
            // draw of 3 seconds, the wait is 6 seconds; with none waiting, it is 0.
            float bufferTime = MinTimeToWait + (float)random.NextDouble() * (MaxTimeToWait - MinTimeToWait);
            bufferTime *= nFishesWaiting;

            double r1 = random.NextDouble();

            float r3 = (float)random.NextDouble();
            float r4 = (float)random.NextDouble();
            float r5 = (float)random.NextDouble();

            // r3 sets both the start X and the horizontal offset. With r3 = 0.5, initPos.X is 0,
            // the offset is 300 and pos.X is 300.
            Vector2 initPos = new Vector2((r3 * 2f - 1f) * MaxXDistanceForCenter, InitialY);
            Vector2 distToInitPos = new Vector2(MinXDistanceInitialPos + r3 * (MaxXDistanceInitialPos - MinXDistanceInitialPos), 0);
            // Both speeds fall between 200 and 300, since each random value is below 1 and is
            // scaled by 100.
            float xVel = MinXVelocity + MinXDistanceInitialPos * r4;
            float yVel = MinYVelocity + MinXDistanceInitialPos * r5;

            Vector2 pos = initPos + distToInitPos;

            Vector2 vel = new Vector2(-xVel, -yVel);
            // Both velocity parts are negative, so gravity is positive. With speeds of 250 and an
            // offset of 300, gravity is 62500 / 300, about 208.3.
            fish.Gravity = (vel.X * vel.Y) / distToInitPos.X;

            fish.Reset(pos, vel, angularVel, bufferTime);
        }
    }
}
