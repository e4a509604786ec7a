/*
 * Builds and draws a canvas that holds only the level background. LoadContent must run before
 * Render does anything visible. It loads the thread renderer, creates a LevelBackground from the
 * level description and loads its non-polluted image. It then builds the uncovered-area polygon
 * and wraps the background's polluted render target in a BackgroundTexture. Render draws the
 * background between matching profiler start and end marks, and skips drawing while no background
 * exists.
 */
using Shared.Utils;
using Graphics.Background;
using Logic;
using EcoFishSetupInfo;
using Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
namespace EcoFishFrontend
{
   ///<summary>
    ///Class BackgroundSceneCanvas
    ///</summary>
    public class BackgroundSceneCanvas : Canvas
    {

        public BackgroundSceneCanvas(
            GameSetupInfo setupInfo,
            LightFishCamera camera)
            : base(setupInfo, camera)
        {
        }

        /// <summary>
        /// Loads Canvas and Background's content.
        /// </summary>
        public override void LoadContent(ParticleSystemManager partSystemMgr)
        {
            threadRenderer.LoadContent(setupInfo.Content);
            CanvasInfo info = CreateCanvasInfo();

            background = new LevelBackground();
            background.Init(
                Graphics, setupInfo.Content, camera, levelDesc.Background, info, 
                levelDesc.LevelPosition);
            background.LoadNonPollutedContent(levelDesc.IPhoneBackgroundImage);

            uncoveredAreaPolygon.GeneratePolygonForWeb(this, uncoveredAreaMask);

            // Created last because it reads the background's polluted render target, which is
            // taken from the background only after Init above.
            backgroundTexture = new BackgroundTexture(setupInfo.Graphics, info, background.PollutedRenderTarget);
        }

        #region Public Interface

        public void Render(float deltaTime)
        {
            Profiler.Instance.StartProfiling("Canvas.Render()", Color.LightPink);

            if (background != null)
            {
                background.Render(deltaTime, false);
            }

            Profiler.Instance.EndProfiling("Canvas.Render()");
        }

        #endregion
    }
}
