/*
 * Abstract base for game states that leaves the whole IGameState lifecycle to subclasses and
 * reaches shared services (content, graphics device, input, drawer, user) through the
 * GameSetupInfo in SetupInfo, so that must be assigned before any of those properties is read. It
 * also offers a fixed-resolution render path: CreateFinalRenderTarget makes a 1280x720 target,
 * PresentFinalRenderTarget scales it onto the back buffer keeping its aspect ratio, and
 * DestroyRenderTargets releases it. Presenting needs the target created and SpriteBatch set by the
 * subclass first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Shared.Graphics;
using Shared.GameStateMachine;
using Shared.Input;
using Shared.ResourceManagement;
using Shared.Utils;
using Shared.Particles;
using Shared.GUI2D;
using Shared.Localization;

namespace EcoFishSetupInfo
{
  public abstract class SyrovioBaseState : IGameState
  {
    protected RenderTarget2D finalRenderTarget;

    #region IGameState Interface
    public abstract bool Active { get; }
    public abstract bool StateFinished { get; }
    public abstract bool ContentReady { get; }
    public abstract void LoadContent(ILoadingProgressMgr loadingProgressMgr);
    public abstract void UnloadContent();
    public abstract void Activate(ILoadingProgressMgr loadingProgressMgr);
    public abstract void Deactivate(ILoadingProgressMgr loadingProgressMgr);
    public abstract void Update(GameTime gameTime);
    public abstract void Render(float timeElapsedInSecs);
    #endregion

    #region Properties

    protected GameSetupInfo setupInfo;

    public virtual GameSetupInfo SetupInfo
    {
      get { return setupInfo; }
      set { setupInfo = value; }
    }

    public virtual ContentManager Content
    {
      get { return setupInfo.Content; }
    }

    public virtual GraphicsDevice Graphics
    {
      get { return setupInfo.Graphics; }
    }

    public virtual InputManager InputManager
    {
      get { return setupInfo.InputManager; }
    }

    public virtual DrawHelper Drawer
    {
      get { return setupInfo.Drawer; }
    }

    public virtual UserInfo User
    {
      get { return setupInfo.User; }
      protected set { setupInfo.User = value; }
    }

    /// <summary>
    /// Not assigned here; a subclass must set it before PresentFinalRenderTarget runs.
    /// </summary>
    public virtual SpriteBatch SpriteBatch { get; protected set; }

    #endregion

    #region Auxiliary Methods

    protected virtual void CreateFinalRenderTarget()
    {
      PresentationParameters pp = Graphics.PresentationParameters;
      // No mipmaps, the back buffer's colour format, and a 24-bit depth plus 8-bit stencil buffer.
      finalRenderTarget = new RenderTarget2D(Graphics, GameConstants.NativeGameWidth, GameConstants.NativeGameHeight, false, pp.BackBufferFormat, DepthFormat.Depth24Stencil8);
    }

    /// <summary>
    /// Does not switch render targets itself; it clears whatever is currently bound and draws
    /// finalRenderTarget into the computed rectangle.
    /// </summary>
    protected void PresentFinalRenderTarget()
    {
      int screenWidth = Graphics.PresentationParameters.BackBufferWidth;
      int screenHeight = Graphics.PresentationParameters.BackBufferHeight;
      
      float finalAspectRatio = (float)finalRenderTarget.Width / finalRenderTarget.Height;
      float backBufferAspectRatio = (float)screenWidth / (float)screenHeight;

      Rectangle destinationRect;
      // Ratios within 0.01 count as equal and the target fills the screen, so 1280x720 on
      // 1920x1080 (both about 1.778) simply stretches.
      if (Math.Abs(finalAspectRatio - backBufferAspectRatio) < 0.01f)
      {
        destinationRect = new Rectangle(0, 0, 
          screenWidth, screenHeight);
      }
      else if (finalAspectRatio > backBufferAspectRatio)
      {
        // Screen narrower than the target: fit the width and centre vertically. For 1920x1200
        // (1.6), widthScale is 1.5, height 1080 and y 60.
        float widthScale = ((float)screenWidth / (float)finalRenderTarget.Width);
        int adjustedHeight = (int)(widthScale * finalRenderTarget.Height);
        int yDestination = (screenHeight - adjustedHeight) / 2;

        destinationRect = new Rectangle(0, yDestination,
          screenWidth, adjustedHeight);
      }
      else
      {
        // Screen wider: fit the height and centre horizontally. For 2560x1080, heightScale is 1.5,
        // width 1920 and x 320.
        float heightScale = ((float)screenHeight / (float)finalRenderTarget.Height);
        int adjustedWidth = (int)(heightScale * finalRenderTarget.Width);
        int xDestination = (screenWidth - adjustedWidth) / 2;

        destinationRect = new Rectangle(xDestination, 0,
          adjustedWidth, screenHeight);
      }

      // This clear colour is what shows in the bars outside destinationRect.
      Graphics.Clear(Color.Black);

      this.SpriteBatch.Begin();

      this.SpriteBatch.Draw(this.finalRenderTarget, destinationRect, Color.White);
      
      this.SpriteBatch.End();
    }

    protected void DestroyRenderTargets()
    {
      // The null check and reset let this run before creation or more than once without disposing
      // twice.
      if (finalRenderTarget != null)
      {
        finalRenderTarget.Dispose();
        finalRenderTarget = null;
      }
    }


    #endregion
  }
}
