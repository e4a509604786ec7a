/*
 * Shows a 5-by-3 grid of level buttons for one level set and turns the player's pick into setup
 * info for a game. SetLevelButtonImages maps button i to level LevelSet*15+i in the level list
 * chosen by the game type, hiding slots past the list's end and enabling only unlocked levels;
 * Activate runs it, then sets the title and focuses a starting button. Each frame Update reads the
 * focused level's user records into the score label, and the OnSelect* methods move focus around
 * the grid with wrap-around. Picking a button fills the shared setupInfo and raises StartGame,
 * while Escape, gamepad B/Back and the back button raise GoBackToLevelSelect.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using EcoFishSetupInfo;
using Shared.Graphics;
using Shared.Input;
using Shared.GUI2D;
using Shared.ResourceManagement;
using Shared.Utils;
using Shared.Localization;

namespace EcoFishFrontend
{
    public class MapSelectScreen : EcoFishScreen
    {
        /// <summary>
        /// Raised by Escape on the keyboard, by gamepad B or Back from the active pad, and by the
        /// on-screen back button.
        /// </summary>
        public event ScreenEventDelegate GoBackToLevelSelect;
        public event ScreenEventDelegate GoToLeaderboards;
        /// <summary>
        /// Raised only after FillSetupInfo has written the chosen level's name into setupInfo, so
        /// handlers can read it.
        /// </summary>
        public event ScreenEventDelegate StartGame;

        /// <summary>
        /// Slots per set, three rows of NumButtonsPerRow; it is also the stride between sets in the
        /// level list, so set 2 starts at level index 30.
        /// </summary>
        public const int NumButtonsPerSet = 15;
        public const int NumButtonsPerRow = 5;

        ShadowTextLabel titleLabel;
        ShadowTextLabel leftRightLabel;
        ShadowTextLabel leaderboardsLabel;
        ShadowTextLabel topScoreLabel;

        ShadowTextLabel backLabel;
        ShadowTextLabel startLabel;
        Button backButton;
        /// <summary>
        /// Button i always stands for level NumButtonsPerSet*LevelSet+i; slots with no level behind
        /// them are hidden and disabled.
        /// </summary>
        LevelButton[] levelButtons;
             
        public MapSelectScreen(ContentManager content, GraphicsDevice graphics, SpriteBatch spriteBatch,
            InputManager inputManager, Rectangle windowRect, GameSetupInfo setupInfo, SimpleBgScene backgroundScene) : 
            base(content, graphics, spriteBatch, inputManager, windowRect, setupInfo, "Map Selection", backgroundScene)
        {
			titleLabel = new ShadowTextLabel(this, "Fonts/FrontendMediumFont",
				LocalizationManager.Instance["ID_SELECT_LEVEL"],
				Color.White, Color.Black, 2, new Vector2(0.5f,0.075f), GUILocation.Center);
            AddControl(titleLabel);

            string fontName = "Fonts/FrontendMediumFont";

            string[] buttonNames = new string[3] { "Frontend/Buttons/iconoAtras", 
                "Frontend/Buttons/iconoAtrasPressed", "Frontend/Buttons/iconoAtrasPressed" };

            backButton = new Button(this, buttonNames, new Vector2(0.5f, 0.9f), GUILocation.Center);
            backButton.Scale = 0.7f;
            AddControl(backButton);

            titleLabel.HidingOffset = new Vector2(0, -0.5f);
            backButton.HidingOffset = new Vector2(0, 0.75f);

			// Starting text only; Update overwrites it every frame, clearing it when no button has
			// focus.
			topScoreLabel = new ShadowTextLabel(this, fontName, LocalizationManager.Instance["ID_BEST_RATING"] + " D  " + LocalizationManager.Instance["ID_BEST_SCORE"] + " 0", Color.White, Color.Black, 2, new Vector2(0.075f, 0.1f));
            AddControl(topScoreLabel);
            topScoreLabel.HidingOffset = new Vector2(0, -0.75f);

            // Level Buttons
            float[] textScales = new float[3] { 0.75f, 1.25f, 1f };
            this.levelButtons = new LevelButton[NumButtonsPerSet];
            // Columns sit at x 0.20, 0.35, 0.50, 0.65, 0.80 and, with dy = 0.4/2 = 0.2, rows at y
            // 0.30, 0.50, 0.70.
            float x0 = 0.20f, dx = 0.15f;
            float numRows = 3;
            float y0 = 0.30f;
            float dy = 0.4f/(numRows-1);
            // (0.50, 0.50) is the middle of the grid, the spot of button 7.
            Vector2 levelButtonsCenter = new Vector2(x0 + 2*dx, y0 + 1*dy);
            for (int i = 0; i < this.levelButtons.Length; i++)
            {
                Vector2 pos = new Vector2(x0+(i%NumButtonsPerRow)*dx, y0+(i/NumButtonsPerRow)*dy);
                this.levelButtons[i] = new LevelButton(this, pos, GUILocation.Center, textScales, "Fonts/FrontendBigFont");
                this.levelButtons[i].Number = i+1;
                AddControl(this.levelButtons[i]);

                Vector2 toCenterDir = levelButtonsCenter - levelButtons[i].Pos;
                // Points away from the grid center at three times the distance: button 0 at (0.20,
                // 0.30) gets (-0.9, -0.6), while button 7 gets zero.
                levelButtons[i].HidingOffset = -3*toCenterDir;
            }
        }

        public override void Activate(InputType inputType)
        {
            // Refreshes visibility, locks and stars for the current LevelSet and game type;
            // visibility also decides which buttons RegisterCallbacks subscribes.
            this.SetLevelButtonImages();
            
            base.Activate(inputType);

            // focus the last enabled level button whose previous level has a score
            int setNo = this.setupInfo.LevelSet;
            // The set number is part of the key, so set 2 reads "ID_ADVENTURE_CHAPTER_2_NAME".
            titleLabel.Text = LocalizationManager.Instance["ID_ADVENTURE_CHAPTER_" + setNo + "_NAME"];
            
            // Scans from the last slot down and stops at the first enabled button that is slot 0
            // or whose previous level has a score. With slots 0–4 enabled and levels 0–2 scored,
            // slot 4 is skipped and slot 3 gets focus. If slot 0 is disabled and nothing
            // qualifies, no button gets focus.
            for (int i = levelButtons.Length-1; i >= 0; --i)
            {
                if (levelButtons[i].Enabled)
                {
                    if (i == 0 || GetBestScoreLevel(i-1) > 0)
                    {
                        levelButtons[i].GainFocus();
                        break;
                    }
                }
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();

            // Clears focus so that after the next Activate only the button it picks is focused;
            // FindFocusedButton returns just the first focused one.
            for (int i = 0; i < levelButtons.Length; i++)
            {
                levelButtons[i].LoseFocus();
            }
        }

        protected override void RegisterCallbacks()
        {
            this.InputManager.KeyReleasedEvent += OnKeyReleased;
            this.InputManager.BGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            this.InputManager.BackGamePadButtonReleasedEvent += OnGamePadGoBackEvent;
            this.InputManager.YGamePadButtonReleasedEvent += OnGamePadGoToLeaderboards;

            // Only Visible buttons are subscribed, and UnregisterCallbacks removes handlers from
            // the Visible ones, so visibility has to stay the same while callbacks are registered
            // for the two sets to match.
            for (int i = 0; i < levelButtons.Length; i++)
            {
                if (levelButtons[i].Visible)
                {
                    levelButtons[i].ButtonPressedEvent += OnLevelSelected;
                }
            }

            if (this.backButton != null)
            {
                this.backButton.ButtonPressedEvent += OnGoBackButtonPressed;
            }
        }

        protected override void UnregisterCallbacks()
        {
            this.InputManager.KeyReleasedEvent -= OnKeyReleased;
            this.InputManager.BGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            this.InputManager.BackGamePadButtonReleasedEvent -= OnGamePadGoBackEvent;
            this.InputManager.YGamePadButtonReleasedEvent -= OnGamePadGoToLeaderboards;

            for (int i = 0; i < levelButtons.Length; i++)
            {
                if (levelButtons[i].Visible)
                {
                    levelButtons[i].ButtonPressedEvent -= OnLevelSelected;
                }
            }

            if (this.backButton != null)
            {
                this.backButton.ButtonPressedEvent -= OnGoBackButtonPressed;
            }
        }

        public override void Update(float elapsedInSecs)
        {
            // -1 when no button has focus, and the label is then cleared.
            int focusedIndexButton = this.FindFocusedButton();
            // update stats
            if (topScoreLabel != null)
            {
                if (focusedIndexButton < 0)
                {
                    topScoreLabel.Text = "";
                }
                else
                {
                    // Turns the slot into an absolute level index, then finds the level in the
                    // list for the current game type and the user's records by level name.
                    int levelIndex = this.GetLevelIndex(levelButtons[focusedIndexButton]);
                    LevelDesc levelDesc = GetLevelDesc(levelIndex, this.setupInfo.GameType);
                    LevelUserRecords levelRecords = null;
                    if (levelDesc != null)
                    {
                        levelRecords = this.setupInfo.User.GetLevelInfo(levelDesc.Name);
                    }

                    if (levelRecords == null)
                    {
                        topScoreLabel.Text = "";
                    }
                    else
                    {
                        int numRating, topScore;
                        // Picks the stars and best score stored for the current game type; other
                        // types show 0 and 0.
                        GetRatingAndTopScore(levelRecords, out numRating, out topScore);
                        topScoreLabel.Text = "Best Rating: " + numRating + "  High Score: " + topScore;
                    }
                }
            }

            base.Update(elapsedInSecs);
        }

        protected override void RenderBackground(float elapsedInSecs)
        {
            base.RenderBackground(elapsedInSecs);
            
            // render panel
            this.SpriteBatch.Begin();
            Texture2D plainTexture = PlainColorTexture.PlainTexture;

            // Panel spans x 0.11–0.89 and y 0.175–0.825, around the button grid; in a 1280x720
            // window it is (140, 126, 998, 468).
            Rectangle rc = new Rectangle((int)(0.11f * this.WindowRect.Width), (int)(0.175f * this.WindowRect.Height),
                (int)(0.78f * this.WindowRect.Width), (int)(0.65f * this.WindowRect.Height));
            // Dark blue at 75% alpha, so the background scene shows through.
            this.SpriteBatch.Draw(plainTexture, rc, new Color(0.1f, 0.16f, 0.37f, 0.75f));

            this.SpriteBatch.End();            
        }

		/// <summary>
		/// Sets up a single-player, non-tutorial game on the chosen level with the user's input
		/// type; LevelSet is left as it is.
		/// </summary>
		private void FillSetupInfo( int levelIndex)
		{
			LevelDesc desc = GetLevelDesc(levelIndex, setupInfo.GameType);
			setupInfo.LevelName = desc.Name;
            setupInfo.IsTutorial = false;
            setupInfo.PlayerSetupInfo.InputType = setupInfo.User.InputType;
            setupInfo.NumPlayers = 1;
		}

		private LevelDesc GetLevelDesc( int levelIndex, GameType gameMode)
		{
			ReadOnlyCollection<LevelDesc> descriptions;
			// CoinsGame has its own level list; every other type, TimeTrial included, uses
			// NormalGameLevels. SetLevelButtonImages makes the same choice, and the two must stay
			// in step.
			switch (gameMode)
			{						
                case GameType.CoinsGame:
                    descriptions = LevelManager.Instance.CoinsGameLevels;
                    break;
                default:
					descriptions = LevelManager.Instance.NormalGameLevels;
					break;
			}
			// The ReadOnlyCollection indexer throws ArgumentOutOfRangeException for an index
			// outside the list, so callers pass indices inside it.
			return descriptions[levelIndex];
		}

        public void SetLevelButtonImages()
        {
            // Initialization of level buttons
            int currSetNo = this.setupInfo.LevelSet;

            // First level index of the set: set 2 starts at 30.
            int levelindexBase = currSetNo*NumButtonsPerSet;

            LevelManager levelMgr = LevelManager.Instance;
            ReadOnlyCollection<LevelDesc> descriptions;
            switch (this.setupInfo.GameType)
            {
                case GameType.CoinsGame:
                    descriptions = levelMgr.CoinsGameLevels;
                    break;
                default:
                    descriptions = levelMgr.NormalGameLevels;
                    break;
            }

            int i = 0;
            // First, initialize active buttons
            for (; i < this.levelButtons.Length && (levelindexBase + i)<descriptions.Count; i++)
            {
                LevelDesc level = descriptions[levelindexBase + i];
                this.levelButtons[i].Visible = true;
                // Visible but locked levels are shown disabled, so navigation and focus skip them.
                this.levelButtons[i].Enabled = this.setupInfo.User.IsLevelUnlocked(level.Name, this.setupInfo.GameType);

                int bestScore, numStars;
                // Called with the button index; the method adds the set offset itself. The rating
                // shows only once the level has a score.
                GetBestScoreLevel(i, out bestScore, out numStars);
                // Stars are drawn only for levels with a best score above 0.
                this.levelButtons[i].ShowRating = bestScore>0;
                this.levelButtons[i].NumStars = numStars;
            }

            // Now disable the rest
            for (; i < this.levelButtons.Length; i++)
            {
                this.levelButtons[i].Visible = false;
                this.levelButtons[i].Enabled = false;
            }
        }

        /// <summary>
        /// Returns -1 for a disabled button; otherwise the button's slot plus the set offset, so
        /// slot 3 in set 1 gives 18.
        /// </summary>
        private int GetLevelIndex( LevelButton button)
        {
            if (!button.Enabled)
            {
                return -1;
            }

            int currentIndex = -1;
            for (int i = 0; i < this.levelButtons.Length; i++)
            {
                if (this.levelButtons[i] == button)
                {
                    currentIndex = i;
                    break;
                }
            }
            if (currentIndex < 0 && currentIndex >= this.levelButtons.Length)
            {
                return -1;
            }

            int currOffset = MapSelectScreen.NumButtonsPerSet * this.setupInfo.LevelSet;
            int levelIndex = currOffset + currentIndex;
            return levelIndex;
        }

        /// <summary>
        /// Returns the first focused slot, or -1 when none has focus.
        /// </summary>
        private int FindFocusedButton()
        {
            for (int i = 0; i < this.levelButtons.Length; i++)
            {
                if (this.levelButtons[i].Focus)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Unlike the record lookups in GetBestScoreLevel, this gives 0 and 0 for game types
        /// outside the three handled.
        /// </summary>
        private void GetRatingAndTopScore( LevelUserRecords records, out int numStars, out int topScore)
        {
            switch (this.setupInfo.GameType)
            {
                case GameType.NormalGame:
                    numStars = records.StarsNormal;
                    topScore = records.BestScoreNormal;
                    return;
                case GameType.TimeTrial:
                    numStars = records.StarsTimeTrial;
                    topScore = records.BestScoreTimeTrial;
                    return;
                case GameType.CoinsGame:
                    numStars = records.StarsCoinsGame;
                    topScore = records.BestScoreCoinsGame;
                    return;
                default:
                    numStars = 0; topScore = 0;
                    return;
            }
        }

        private void DoGoToLeaderboards()
        {
            
        }

        /// <summary>
        /// Best score of a level in the current set, for the current game type. Other
        /// types give 0.
        /// </summary>
        private int GetBestScoreLevel(int buttonIndex)
        {
            int best = 0;
            int offset = NumButtonsPerSet * this.setupInfo.LevelSet;
            int levelIndex = offset + buttonIndex;
            if (levelIndex >= 0)
            {                
                LevelDesc level = GetLevelDesc(levelIndex, this.setupInfo.GameType);
                // Records are looked up by level name, the same key Update uses.
                LevelUserRecords levelRecords = this.setupInfo.User.GetLevelInfo(level.Name);
 
                switch (this.setupInfo.GameType)
                {
                    case GameType.NormalGame:
                        best = levelRecords.BestScoreNormal;
                        break;
                    case GameType.TimeTrial:
                        best = levelRecords.BestScoreTimeTrial;
                        break;
                    case GameType.CoinsGame:
                        best = levelRecords.BestScoreCoinsGame;
                        break;
                }
            }
            return best;
        }

        /// <summary>
        /// Same lookup as the overload above, also giving the stars; both outputs stay 0 for other
        /// game types.
        /// </summary>
        private void GetBestScoreLevel(int buttonIndex, out int bestScore, out int numStars)
        {
            bestScore = 0; numStars = 0;
            int offset = NumButtonsPerSet * this.setupInfo.LevelSet;
            int levelIndex = offset + buttonIndex;
            if (levelIndex >= 0)
            {
                LevelDesc level = GetLevelDesc(levelIndex, this.setupInfo.GameType);
                LevelUserRecords levelRecords = this.setupInfo.User.GetLevelInfo(level.Name);

                switch (this.setupInfo.GameType)
                {
                    case GameType.NormalGame:
                        bestScore = levelRecords.BestScoreNormal;
                        numStars = levelRecords.StarsNormal;
                        break;
                    case GameType.TimeTrial:
                        bestScore = levelRecords.BestScoreTimeTrial;
                        numStars = levelRecords.StarsTimeTrial;
                        break;
                    case GameType.CoinsGame:
                        bestScore = levelRecords.BestScoreCoinsGame;
                        numStars = levelRecords.StarsCoinsGame;
                        break;
                }
            }
        }

        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Keys count only while the keyboard is the active input.
            if (this.activeInputType != InputType.Keyboard)
            {
                return;
            }

            if (args.key == Keys.Escape)
            {
                // back to level selection
                if (GoBackToLevelSelect != null)
                {
                    GoBackToLevelSelect(this);
                }
            }
            else if (args.key == Keys.Space)
            {
                // go to leaderboards
                DoGoToLeaderboards();
            }
        }

        public void OnGamePadGoBackEvent(object sender, GamePadEventArgs args)
        {
            // Only the pad whose PlayerIndex has the same integer value as the active InputType is
            // obeyed, which relies on the two enums' numeric orders matching.
            if ((int)this.activeInputType != (int)args.playerIndex)
            {
                return;
            }

            if (GoBackToLevelSelect != null)
            {
                GoBackToLevelSelect(this);
            }
        }

        public void OnGamePadGoToLeaderboards(object sender, GamePadEventArgs args)
        {
            DoGoToLeaderboards();
        }

        public void OnLevelSelected(object sender, EventArgs args)
        {
            // Only LevelButton senders start a game.
            LevelButton levelButton = sender as LevelButton;
            if (levelButton == null)
            {
                return;
            }

            // The absolute level index chosen here is what FillSetupInfo looks up in the game
            // type's level list.
            int levelIndex = GetLevelIndex(levelButton);
			FillSetupInfo(levelIndex);

            if (StartGame != null)
            {
                StartGame(this);
            }
        }

        public void OnGoBackButtonPressed(object sender, EventArgs args)
        {
            if (GoBackToLevelSelect != null)
            {
                GoBackToLevelSelect(this);
            }
        }

        public void OnSelectUpControl()
        {
            // Each move first drops focus from the current button; when the target is disabled it
            // falls back to the current slot and refocuses it.
            int currLevelIndex = -1;
            int currentIndex = this.FindFocusedButton();
            if (currentIndex >= 0)
            {
                levelButtons[currentIndex].LoseFocus();
            }

            currLevelIndex = currentIndex - MapSelectScreen.NumButtonsPerRow;
            // Wraps from the top row to the bottom row of the same column: 2 gives -3, then 12.
            // With nothing focused (-1) it gives 9.
            if (currLevelIndex < 0)
            {
                currLevelIndex += MapSelectScreen.NumButtonsPerSet;
            }
            if (currLevelIndex >= 0 && !levelButtons[currLevelIndex].Enabled)
            {
                // With nothing focused this is -1, and no button gains focus.
                currLevelIndex = currentIndex;
            }

            if (currLevelIndex >= 0 && currLevelIndex < levelButtons.Length && levelButtons[currLevelIndex].Enabled)
            {
                levelButtons[currLevelIndex].GainFocus();
            }
        }

        public void OnSelectDownControl()
        {
            int currLevelIndex = -1;
            int currentIndex = this.FindFocusedButton();
            if (currentIndex >= 0)
            {
                levelButtons[currentIndex].LoseFocus();
            }
            
            // Wraps from the bottom row to the top: 12 gives 17 % 15 = 2; with nothing focused,
            // (-1+5) % 15 = 4.
            currLevelIndex = (currentIndex + MapSelectScreen.NumButtonsPerRow) % MapSelectScreen.NumButtonsPerSet;
            if (currLevelIndex >= 0 && !levelButtons[currLevelIndex].Enabled)
            {
                currLevelIndex = currentIndex;
            }
            if (currLevelIndex >= 0 && currLevelIndex < levelButtons.Length && levelButtons[currLevelIndex].Enabled)
            {
                levelButtons[currLevelIndex].GainFocus();
            }
        }

        public void OnSelectLeftControl()
        {
            int currLevelIndex = -1;
            int currentIndex = this.FindFocusedButton();
            if (currentIndex >= 0)
            {
                levelButtons[currentIndex].LoseFocus();
            }

            // C# % keeps the dividend's sign, so with nothing focused colIndex is -1, rowIndex 0,
            // and the target is column 3. Otherwise it wraps inside the row: slot 5, column 0,
            // goes to column 4, slot 9.
            int colIndex = currentIndex % NumButtonsPerRow;
            int rowIndex = currentIndex - colIndex;
            colIndex--;
            if (colIndex < 0)
            {
                colIndex += NumButtonsPerRow;
            }

            currLevelIndex = rowIndex + colIndex;
            if (currLevelIndex >= 0 && !levelButtons[currLevelIndex].Enabled)
            {
                currLevelIndex = currentIndex;
            }
            if (currLevelIndex >= 0 && currLevelIndex < levelButtons.Length && levelButtons[currLevelIndex].Enabled)
            {
                levelButtons[currLevelIndex].GainFocus();
            }
        }

        public void OnSelectRightControl()
        {
            int currLevelIndex = -1;
            int currentIndex = this.FindFocusedButton();
            if (currentIndex >= 0)
            {
                levelButtons[currentIndex].LoseFocus();
            }
            
            int colIndex = currentIndex % NumButtonsPerRow;
            int rowIndex = currentIndex - colIndex;
            // From slot 9: column 4, row start 5, (4+1) % 5 = 0, so slot 5. With nothing focused,
            // colIndex -1 becomes 0, giving slot 0.
            colIndex = (colIndex+1) % NumButtonsPerRow;

            currLevelIndex = rowIndex + colIndex;
            if (currLevelIndex >= 0 && !levelButtons[currLevelIndex].Enabled)
            {
                currLevelIndex = currentIndex;
            }
            if (currLevelIndex >= 0 && currLevelIndex < levelButtons.Length && levelButtons[currLevelIndex].Enabled)
            {
                levelButtons[currLevelIndex].GainFocus();
            }
        }
    }
}
