/*
 * Shows a tutorial page over a black background at 75% opacity: a title, five centered text lines,
 * two side-by-side image labels and a continue prompt. The caller fills in the text and images
 * through the properties, which forward straight to the label controls created in the constructor.
 * Releasing Enter, Space or the gamepad A button raises ContinueTutorialEvent. The screen itself
 * never advances or changes its content.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Shared.GUI2D;
using Shared.Input;
using Shared.Utils;
using Shared.Graphics;

using EcoFishSetupInfo;

namespace EcoFishGame.Tutorial
{
    /// <summary>
    /// Tutorial Screen.
    /// </summary>
    public class TutorialScreen : Screen
    {
        /// <summary>
        /// Applied only to the five body lines, not to the title or the continue prompt.
        /// </summary>
        public const float TextScale = 1.15f;

        private ShadowTextLabel title;

        private ShadowTextLabel line1;
        private ShadowTextLabel line2;
        private ShadowTextLabel line3;
        private ShadowTextLabel line4;
        private ShadowTextLabel line5;

        private Label imgLabel1;
        private Label imgLabel2;

        private ShadowTextLabel continueLabel;

        /// <summary>
        /// These properties hold no state of their own; they read and write the controls built in
        /// the constructor.
        /// </summary>
        public string Title
        {
            get { return title.Text; }
            set { title.Text = value; }
        }


        public string Line1
        {
            get { return line1.Text; }
            set { line1.Text = value; }
        }

        public string Line2
        {
            get { return line2.Text; }
            set { line2.Text = value; }
        }

        public string Line3
        {
            get { return line3.Text; }
            set { line3.Text = value; }
        }

        public string Line4
        {
            get { return line4.Text; }
            set { line4.Text = value; }
        }

        public string Line5
        {
            get { return line5.Text; }
            set { line5.Text = value; }
        }

        /// <summary>
        /// Write-only; shows or hides both image labels at once, toggling Enabled along with
        /// Visible.
        /// </summary>
        public bool ShowLabelImages
        {
            set
            {
                imgLabel1.Visible = value;
                imgLabel1.Enabled = value;

                imgLabel2.Visible = value;
                imgLabel2.Enabled = value;
            }
        }

        /// <summary>
        /// Replaces the texture of the left image label; LabelImg2 does the same for the right one.
        /// </summary>
        public Texture2D LabelImg1
        {
            get { return imgLabel1.Texture; }
            set { imgLabel1.Texture = value; }
        }

        public Texture2D LabelImg2
        {
            get { return imgLabel2.Texture; }
            set { imgLabel2.Texture = value; }
        }

        public TutorialScreen(GameSetupInfo setupInfo, SpriteBatch spriteBatch, Rectangle windowRect)
            : base(setupInfo.Content, setupInfo.Graphics, spriteBatch, setupInfo.InputManager, windowRect, "Tutorial Screen")
        {
            string textFont = "Fonts/FrontendMediumFont";
            string continueFont = "Fonts/FrontendBigFont";
            string titleFont = "Fonts/FrontendVeryBigFont";

            // The title and line texts set here are placeholders until the caller assigns them
            // through the properties.
            title = new ShadowTextLabel(this, titleFont, "Tap to Move", Color.LightYellow, Color.Black, 2, new Vector2(0.5f, 0.1f), GUILocation.Center);
            AddControl(title);

            // Body lines are stacked 0.05 apart, from 0.5 down to 0.7 vertically.
            line1 = new ShadowTextLabel(this, textFont, "line1", Color.White, Color.Black, 2, new Vector2(0.5f, 0.5f), GUILocation.Center);
            line1.Scale = TextScale;
            AddControl(line1);


            line2 = new ShadowTextLabel(this, textFont, "line2", Color.White, Color.Black, 2, new Vector2(0.5f, 0.55f), GUILocation.Center);
            line2.Scale = TextScale;
            AddControl(line2);


            line3 = new ShadowTextLabel(this, textFont, "line3", Color.White, Color.Black, 2, new Vector2(0.5f, 0.6f), GUILocation.Center);
            line3.Scale = TextScale;
            AddControl(line3);


            line4 = new ShadowTextLabel(this, textFont, "line4", Color.White, Color.Black, 2, new Vector2(0.5f, 0.65f), GUILocation.Center);
            line4.Scale = TextScale;
            AddControl(line4);


            line5 = new ShadowTextLabel(this, textFont, "line5", Color.White, Color.Black, 2, new Vector2(0.5f, 0.7f), GUILocation.Center);
            line5.Scale = TextScale;
            AddControl(line5);


            // The two images sit at 0.25 and 0.75 horizontally, both at 0.3 vertically.
            imgLabel1 = new Label(this, "Frontend/InGameUI/Tutorial1-1", new Vector2(0.25f, 0.3f), GUILocation.Center);
            AddControl(imgLabel1);

            imgLabel2 = new Label(this, "Frontend/InGameUI/Tutorial1-2", new Vector2(0.75f, 0.3f), GUILocation.Center);
            AddControl(imgLabel2);


            // The prompt names A and Enter, but Space also continues (see OnKeyReleasedEvent).
            continueLabel = new ShadowTextLabel(this, continueFont, "Press A or Enter to Continue", Color.White, Color.Black, 2, new Vector2(0.5f, 0.90f), GUILocation.Center);
            AddControl(continueLabel);
        }

        /// <summary>
        /// Must load resources.
        /// </summary>
        public override void LoadResources()
        {
            base.LoadResources();

            BackgroundImage = BlankTexture.CreateBlankTexture(this.GraphicsDevice);
            // 75% black; unlike the game-over screen, this opacity is fixed and never animated.
            BackgroundImageColorMask = new Color(0f, 0f, 0f, 0.75f);
        }

        /// <summary>
        /// Registers this screen input callbacks.
        /// </summary>
        protected override void RegisterCallbacks()
        {
            base.RegisterCallbacks();

            // Key releases go through a filter; an A button release continues directly.
            InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleasedEvent);
            InputManager.AGamePadButtonReleasedEvent += new OnGamePadEvent(OnStartTutorial);
        }

        protected override void UnregisterCallbacks()
        {
            base.UnregisterCallbacks();

            // Removing with new delegate instances works because C# delegate equality compares
            // target and method.
            InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleasedEvent);
            InputManager.AGamePadButtonReleasedEvent -= new OnGamePadEvent(OnStartTutorial);
        }

        public event InGameScreensDelegate ContinueTutorialEvent;

        /// <summary>
        /// Renders the background image.
        /// </summary>
        /// <param name="elapsedInSecs"></param>
        protected override void RenderBackground(float elapsedInSecs)
        {
            base.RenderBackground(elapsedInSecs);
        }

        public void OnKeyReleasedEvent(object sender, KeyEventArgs args)
        {
            // Only Enter and Space continue; all other keys are ignored.
            if (args.key == Keys.Enter || args.key == Keys.Space)
            {
                OnStartTutorial(sender, args);
            }
        }

        public void OnStartTutorial(object sender, EventArgs args)
        {
            // With no subscribers, continuing does nothing.
            if (ContinueTutorialEvent != null)
            {
                ContinueTutorialEvent();
            }
        }
    }
}
