/*
 * Pages through help cards for the normal game levels that ask for one; each card shows an image
 * and five localized text lines. The constructor gathers the qualifying help descriptions from
 * LevelManager. Only if it finds at least one does it build the image label and the five line
 * labels from the first card. LoadResources then loads one texture per card into a parallel list.
 * Activate picks keyboard or gamepad prompt texts and shows the first card, and each next input
 * moves on one card, stopping at the last. Escape, or the B or Back gamepad button, raises
 * GoBackToMainMenu for the owner to handle.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using Shared.Input;
using Shared.Localization;
using Shared.GUI2D;
using Shared.Utils;
using Shared.ResourceManagement;
using EcoFishSetupInfo;
using Shared.Graphics;


namespace EcoFishFrontend
{
    public class HelpEnemiesScreen : EcoFishScreen
    {
        #region Data members

        ShadowTextLabel backLabel;
        ShadowTextLabel nextLabel;
        Button backButton;
        Button nextButton;

        /// <summary>
        /// The image label and the five line labels stay null when no level has a help screen.
        /// RenderBackground checks image for this case.
        /// </summary>
        Label image;
        /// <summary>
        /// The two lists are parallel: entry i of listImages is the texture for entry i of
        /// listHelpScreens.
        /// </summary>
        List<LevelHelpScreenDesc> listHelpScreens = new List<LevelHelpScreenDesc>();
        List<Texture2D> listImages = new List<Texture2D>();

        ShadowTextLabel line1;
        ShadowTextLabel line2;
        ShadowTextLabel line3;
        ShadowTextLabel line4;
        ShadowTextLabel line5;

        /// <summary>
        /// Index of the card on show; -1 means none yet.
        /// </summary>
        int currScreen;

        #endregion

        public HelpEnemiesScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch,
            InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, SimpleBgScene backgroundScene)
            : base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "How to Play", backgroundScene)
        {
            ActivationTime = 0.0f;

            string mediumFontFile = "Fonts/FrontendMediumFont";

            ShadowTextLabel titleLabel = new ShadowTextLabel(this, "Fonts/FrontendBigFont", LocalizationManager.Instance["ID_ENEMIES_HELP"],
                Color.White, Color.Black, 2, new Vector2(0.5f, 0.075f), GUILocation.Center);
            this.AddControl(titleLabel);

            backLabel = new ShadowTextLabel(this, mediumFontFile, LocalizationManager.Instance["ID_B_TO_GO_BACK"],
               Color.LightBlue, Color.Black, 2, new Vector2(0.25f, 0.9f), GUILocation.Center);
            this.AddControl(backLabel);
       
            nextLabel = new ShadowTextLabel(this, mediumFontFile, LocalizationManager.Instance["ID_A_TO_NEXT_SCREEN"],
               Color.LightBlue, Color.Black, 2, new Vector2(0.75f, 0.9f), GUILocation.Center);
            this.AddControl(nextLabel);

            // This must run before the controls below, since they are only created when it found
            // at least one card.
            this.GenerateListOfScreenDescs();

            if (listHelpScreens.Count > 0)
            {
                // The first card's filename is given to the label here. SelectNextHelpScreen later
                // sets the texture from listImages.
                string filename = listHelpScreens[0].Image.Filename;

                image = new Label(this, filename, new Vector2(0.5f, 0.3f), GUILocation.Center);
                this.AddControl(image);

                // The lines step 0.05 down the screen, from 0.55 to 0.75, in the same relative
                // positions the other controls use.
                line1 = new ShadowTextLabel(this, mediumFontFile, LocalizationManager.Instance[listHelpScreens[0].Line1],
                    Color.White, Color.Black, 2, new Vector2(0.5f, 0.55f), GUILocation.Center);
                this.AddControl(line1);
                
                line2 = new ShadowTextLabel(this, mediumFontFile, LocalizationManager.Instance[listHelpScreens[0].Line2],
                    Color.White, Color.Black, 2, new Vector2(0.5f, 0.6f), GUILocation.Center);
                this.AddControl(line2);

                line3 = new ShadowTextLabel(this, mediumFontFile, LocalizationManager.Instance[listHelpScreens[0].Line3],
                    Color.White, Color.Black, 2, new Vector2(0.5f, 0.65f), GUILocation.Center);
                this.AddControl(line3);

                line4 = new ShadowTextLabel(this, mediumFontFile, LocalizationManager.Instance[listHelpScreens[0].Line4],
                    Color.White, Color.Black, 2, new Vector2(0.5f, 0.7f), GUILocation.Center);
                this.AddControl(line4);

                line5 = new ShadowTextLabel(this, mediumFontFile, LocalizationManager.Instance[listHelpScreens[0].Line5],
                    Color.White, Color.Black, 2, new Vector2(0.5f, 0.75f), GUILocation.Center);
                this.AddControl(line5);
            }
        }

        public override void Activate(InputType inputType)
        {
            base.Activate(inputType);
            // Any input type other than Keyboard gets the gamepad button prompts.
            if (inputType == InputType.Keyboard)
            {
                backLabel.Text = LocalizationManager.Instance["ID_ESC_TO_GO_BACK"];
                nextLabel.Text = LocalizationManager.Instance["ID_ENTER_TO_NEXT_SCREEN"];
            }
            else
            {
                backLabel.Text = LocalizationManager.Instance["ID_B_TO_GO_BACK"];
                nextLabel.Text = LocalizationManager.Instance["ID_A_TO_NEXT_SCREEN"];
            }
            // Showing the last card hides nextLabel, so it is made visible again on every
            // activation.
            nextLabel.Visible = true;
            // Starting at -1 makes the following SelectNextHelpScreen land on card 0.
            currScreen = -1;
            SelectNextHelpScreen();
        }

        protected override void RegisterCallbacks()
        {
            InputManager.KeyReleasedEvent += new OnKeyEvent(OnKeyReleased);
            // A advances, and B or Back goes back. For the keyboard, OnKeyReleased decides by the
            // key that was released.
            InputManager.AGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoToNextHelpScreen);
            InputManager.BGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent += new OnGamePadEvent(OnGamePadGoBackEvent);
        }

        protected override void UnregisterCallbacks()
        {
            InputManager.KeyReleasedEvent -= new OnKeyEvent(OnKeyReleased);
            InputManager.AGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoToNextHelpScreen);
            InputManager.BGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
            InputManager.BackGamePadButtonReleasedEvent -= new OnGamePadEvent(OnGamePadGoBackEvent);
        }

        public override void LoadResources()
        {
            base.LoadResources();

            for (int i = 0; i < listHelpScreens.Count; ++i)
            {
                // A failed load leaves tex null but still adds it, which keeps listImages
                // index-aligned with listHelpScreens. RenderBackground then skips the frame for
                // that card.
                Texture2D tex = null;
                try
                {
                    string filename = listHelpScreens[i].Image.Filename;
                    tex = ContentManager.Load<Texture2D>(filename);
                }
                catch (Exception ex)
                {
                    Log.WriteLine("Error loading image from " + listHelpScreens[i].Image.Filename);
                    Log.WriteLine(ex.ToString());
                }
                listImages.Add(tex);
            }
        }

        public event ScreenEventDelegate GoBackToMainMenu;

        private void GenerateListOfScreenDescs()
        {
            LevelManager levelManager = LevelManager.Instance;
            // Levels are checked in order, so the cards follow level order.
            for (int i = 0; i < levelManager.TotalNormalGameLevels; ++i)
            {
                if (levelManager.NormalGameLevels[i].HelpScreenDesc.ShowHelpScreen)
                {
                    listHelpScreens.Add(levelManager.NormalGameLevels[i].HelpScreenDesc);
                }
            }
        }

        private void SelectNextHelpScreen()
        {
            // Clamps at the last card, so repeated input stays there. Example with 3 cards: -1
            // goes to 0, then 1, then 2, then min(3, 2) = 2 again. With no cards Count - 1 is -1,
            // so currScreen stays -1 and the block is skipped, leaving the null labels untouched.
            currScreen = Math.Min(currScreen + 1, listHelpScreens.Count - 1);
            if (currScreen >= 0)
            {
                LevelHelpScreenDesc screenDesc = listHelpScreens[currScreen];
                image.Texture = listImages[currScreen];

                line1.Text = LocalizationManager.Instance[screenDesc.Line1];
                line2.Text = LocalizationManager.Instance[screenDesc.Line2];
                line3.Text = LocalizationManager.Instance[screenDesc.Line3];
                line4.Text = LocalizationManager.Instance[screenDesc.Line4];
                line5.Text = LocalizationManager.Instance[screenDesc.Line5];

                // Reaching the last card hides the next prompt, and it stays hidden until the next
                // Activate.
                if (currScreen == listHelpScreens.Count - 1)
                {
                    nextLabel.Visible = false;
                }
            }
        }

        protected override void RenderBackground(float elapsedInSecs)
        {
            base.RenderBackground(elapsedInSecs);

            // No frame is drawn when there are no cards or the current texture failed to load.
            if (image == null || image.Texture == null)
                return;

            int width = image.Texture.Width;
            int height = image.Texture.Height;

            // The image centre comes from its position as a fraction of the window, minus half the
            // texture size. Example: WindowRect at X 0 with width 1280, Pos.X 0.5 and a 200-pixel
            // texture give x = 640 - 100 = 540.
            int x = WindowRect.X + (int)(WindowRect.Width * image.Pos.X) - width / 2;
            int y = WindowRect.Y + (int)(WindowRect.Height * image.Pos.Y) - height / 2;

            // The lavender rectangle reaches 5 pixels past the image on every side. In the example
            // x becomes 535 and width 210.
            x -= 5;
            y -= 5;
            width += 10;
            height += 10;
            SpriteBatch.Draw(PlainColorTexture.PlainTexture, new Rectangle(x, y, width, height), Color.Lavender);
        }

        #region Input events

        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Keyboard input is ignored unless the screen was activated from the keyboard.
            if (activeInputType != InputType.Keyboard)
                return;

            if (args.key == Keys.Escape)
            {
                if (this.GoBackToMainMenu != null)
                    GoBackToMainMenu(this);
            }
            else if (args.key == Keys.Enter)
            {
                SelectNextHelpScreen();
            }
        }

        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // The pad's player index is compared with the numeric value of activeInputType, so
            // only the matching pad acts.
            if ((int)activeInputType != (int)args.playerIndex)
                return;

            if (this.GoBackToMainMenu != null)
                GoBackToMainMenu(this);
        }

        public void OnGamePadGoToNextHelpScreen(object sender, GamePadEventArgs args)
        {
            if ((int)activeInputType != (int)args.playerIndex)
                return;

            SelectNextHelpScreen();
        }

        /// <summary>
        /// Leads to the same outcome as the B button, but from a button click.
        /// </summary>
        public void OnBackButtonPressed(object sender, EventArgs args)
        {
            if (this.GoBackToMainMenu != null)
                GoBackToMainMenu(this);
        }

        public void OnNextButtonPressed(object sender, EventArgs args)
        {
            SelectNextHelpScreen();
        }

        #endregion
    }
}
