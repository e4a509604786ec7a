using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft. Xna. Framework. Graphics;
using Shared.GUI2D;
using Shared.Input;
using Shared.Localization;
using EcoFishSetupInfo;

namespace EcoFishFrontend
{
	public class LevelSelectorControl : BasicControl
	{
		public const float TimePressingDirToChangeFocus = 0.5f;
		public const float MaxMovementVelocity = 10f;
		public const float DefaultLockedImageSize = 0.5f;

		/// <summary>
		/// The username currently logged in
		/// </summary>
		private UserInfo userInfo;

		/// <summary>
		/// font used by the game
		/// </summary>
		private string fontName;
		private SpriteFont font;

		/// <summary>
		/// Center in relative coordinates of the selction combobox
		/// </summary>
		private Vector2 center;

		/// <summary>
		/// Relative size of the combobox
		/// </summary>
		private Vector2 size;

		/// <summary>
		/// Game mode
		/// </summary>
		private GameType gameMode;
		public UserInfo User { get { return userInfo; } set { userInfo = value; } }
		public Vector2 Center { get { return center; } set { center = value; } }
		public Vector2 Size { get { return size; } set { size = value; } }

		/// <summary>
		/// The currently level selected
		/// </summary>
		private int selectionIndex;

		/// <summary>
		/// Position of the movement. Always between 0 and labelNames.Count - 1
		/// </summary>
		private float movementPos;

		/// <summary>
		/// velocity when animating the movement of the selection
		/// </summary>
		private float movementVel;

		/// <summary>
		/// Timer pressing left or right direction, so that we can change the
		/// selection after some time pressing that direction
		/// </summary>
		private float timerPressingLeftRightDir;

		/// <summary>
		/// The index of the selected level set
		/// </summary>
		public int SelectionIndex
		{
			get
			{
				return selectionIndex;
			}
			set
			{
				if (value >= 0 && value < numLevelSets)
					selectionIndex = value;
			}
		}

		/// <summary>
		/// Color of the texts
		/// </summary>
		public Color TextColor { get; set; }

		/// <summary>
		/// Tint color of the focused level set image
		/// </summary>
		public Color SelImageColor { get; set; }

		/// <summary>
		/// Tint color of the not focused level set image
		/// </summary>
		public Color NonSelImageColor { get; set; }

		/// <summary>
		/// Scale for the not selected level, relative to the scale of the
		/// selected level
		/// </summary>
		public float NotSelectedScale { get; set; }


		/// <summary>
		/// Relative distance between the images
		/// </summary>
		public float DistBetweenImages { get; set; }

		// image for the locked level
		private Texture2D lockedImage;

		// no image available
		private Texture2D noTextureImage;

		// how many level sets there are
		private int numLevelSets;
		private Texture2D[] levelSetImages;

		/// <summary>
		/// Game mode
		/// </summary>
		public GameType GameMode { get { return gameMode; } set { gameMode = value; } }

		#region Touch tracking variables
		// whether the mouse is being pressed, so that slide the selection
		private bool trackingMouse;

		// the initial point the mouse has been tracked to change the level set
		private Vector2 trackedInitialPos;

		// last points the mouse has been tracked from, when trackingMouse is
		// true
		List<Vector2> lastTrackedPositions = new List<Vector2>();
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="screen">the screen that will contain this entity</param>
		public LevelSelectorControl(Screen screen, string fontName,
			Vector2 centerPos, Vector2 size, GameType gameMode) :
			base(screen)
		{
			this.fontName = fontName;
			this.center = centerPos;
			this.size = size;
			NotSelectedScale = 0.4f;
			DistBetweenImages = 0.01f;
			TextColor = Color.LightBlue;
			SelImageColor = Color.White;
			NonSelImageColor = Color.LightGray;
			this.gameMode = gameMode;
		}

		/// <summary>
		/// Constructor, with not selected scale and distance between button images parameters
		/// </summary>
		/// <param name="screen">the screen that will contain this entity</param>
		public LevelSelectorControl(Screen screen, string fontName,
			Vector2 centerPos, Vector2 size, float notSelectedScale,
			float distBetweeenImages, GameType gameMode) : base(screen)
		{
			this.fontName = fontName;
			this.center = centerPos;
			this.size = size;
			NotSelectedScale = notSelectedScale;
			DistBetweenImages = distBetweeenImages;
			TextColor = Color.LightBlue;
			SelImageColor = Color.White;
			NonSelImageColor = Color.LightGray;
			this.gameMode = gameMode;
		}
		#endregion

		#region Resources
		/// <summary>
		/// Load the resources of this entity
		/// </summary>
		public override void LoadResources()
		{
			bool coinsGame = gameMode == GameType.CoinsGame;

			font = screen.ContentManager.Load<SpriteFont>(fontName);
			lockedImage = screen.ContentManager.Load<Texture2D>("Frontend/Labels/locked");
			noTextureImage = screen.ContentManager.Load<Texture2D>("Common/MissingTexture");
			LevelManager levelManager = LevelManager.Instance;
			int numberOfLevels = 0;
			if (coinsGame)
				numberOfLevels = levelManager.CoinsGameLevels.Count;
			else
				numberOfLevels = levelManager.NormalGameLevels.Count;
			int numLevelsPerLevelSet = LevelManager.NumLevelsPerChapter;
			// Rounds up so a final partial group still gets a set, e.g. 31 levels give 3 sets;
			// zero levels give zero sets.
			numLevelSets =
				numberOfLevels % numLevelsPerLevelSet == 0
				? numberOfLevels / numLevelsPerLevelSet
				: numberOfLevels / numLevelsPerLevelSet + 1;
			levelSetImages = new Texture2D[numLevelSets];
			for (int i = 0; i < numLevelSets; i++)
			{
				try
				{
					if (!coinsGame)
						levelSetImages[i] = screen.ContentManager.Load<Texture2D>("Frontend/LevelSetImages/LevelSet_" + i.ToString());
					else
						levelSetImages[i] = screen.ContentManager.Load<Texture2D>("Frontend/LevelSetImages_Coins/LevelSet_" + i.ToString());
				}
				catch (Exception)
				{
					levelSetImages[i] = noTextureImage;
				}
			}
		}

		/// <summary>
		/// Register callbacks from input
		/// </summary>
		public override void RegisterCallbacks()
		{
			screen.InputManager.KeyReleasedEvent += OnKeyReleasedEvent;
			screen.InputManager.MouseUpdateEvent += OnMouseUpdateEvent;
			screen.InputManager.LeftMouseButtonReleasedEvent += OnLeftMouseButtonReleasedEvent;
			screen.InputManager.GamePadUpdateEvent += OnGamepadUpdateEvent;
			screen.InputManager.AGamePadButtonReleasedEvent += OnAButtonReleasedEvent;
		}

		/// <summary>
		/// Unregister callbacks from input
		/// </summary>
		public override void UnregisterCallbacks()
		{
			screen.InputManager.KeyReleasedEvent -= OnKeyReleasedEvent;
			screen.InputManager.MouseUpdateEvent -= OnMouseUpdateEvent;
			screen.InputManager.LeftMouseButtonReleasedEvent -= OnLeftMouseButtonReleasedEvent;
			screen.InputManager.GamePadUpdateEvent -= OnGamepadUpdateEvent;
			screen.InputManager.AGamePadButtonReleasedEvent -= OnAButtonReleasedEvent;
		}
		#endregion

		#region GUIEntity methods
		/// <summary>
		/// Called when this entity is activated to handle an input type
		/// </summary>
		/// <param name="inputType">the input type</param>
		public override void Activate(InputType inputType)
		{
			this.active = true;
			this.inputType = inputType;

			// numLevelSets only changes in LoadResources, so a selection carried from a larger set
			// count is reset to the first set.
			if (selectionIndex >= numLevelSets)
				selectionIndex = 0;
			// Starting the animation at the selection avoids a slide in from a stale position when
			// the control appears.
			this.movementPos = selectionIndex;

			RegisterCallbacks();
		}

		/// <summary>
		/// Called when this entity is deactivated to handle an input type
		/// </summary>
		public override void Deactivate()
		{
			active = false;

			UnregisterCallbacks();
		}

		// select the last unlocked level
		private void SelectLastUnlockedLevel()
		{
			selectionIndex = 0;
			// Stops at the first locked set, so a later set unlocked out of order is not chosen.
			for (int i = 0; i < numLevelSets; ++i)
			{
				if (!User.IsChapterUnlocked(GameMode, i))
					return;
				selectionIndex = i;
			}
		}
		#endregion

		#region Events
		public event OnSelectedElemChange SelectedLevelChangedEvent;
		public event OnButtonPressed LevelSelectedEvent;
		#endregion

		#region Update/Render
		/// <summary>
		/// Update method
		/// </summary>
		/// <param name="elapsedInSecs">seconds since the last update call</param>
		public override void Update(float elapsedInSecs)
		{
			UpdateTouchScreen(elapsedInSecs);

			// Eases movementPos toward selectionIndex as a damped spring; it runs only while the
			// two differ, so a settled carousel costs nothing per frame.
			if (movementPos != (float)selectionIndex)
			{
				// (F = m * a) <=> (a = F / m)
				float direction = selectionIndex - movementPos;
				// Snaps once within 0.01 of the target, but the spring step below still runs on
				// this frame; with direction near zero it only nudges movementPos slightly from
				// the snapped value.
				if (Math.Abs(direction) < 0.01f)
				{
					movementPos = selectionIndex;
					movementVel = 0f;
				}
				// Spring force 8 per unit of distance minus a damping term equal to the velocity,
				// e.g. 2 sets away at rest gives 16.
				float springForce = 100 * 0.08f * direction - movementVel; // (F = -k*x - c*v)
				// Acceleration factor is 7, so from rest two sets away one 1/60 s frame adds about
				// 1.87 to the velocity.
				movementVel += 70f * 0.1f /*m*/ * springForce * elapsedInSecs; // (v = dx / dt)
				// Caps the slide at 10 level sets per second so a long wrap from last to first
				// does not overshoot wildly.
				movementVel = MathHelper.Clamp(movementVel, -MaxMovementVelocity, MaxMovementVelocity);
				movementPos += movementVel * elapsedInSecs; // (x = v * dt)
				float newDir = selectionIndex - movementPos;
				// A sign change of the remaining distance means this step crossed the target;
				// snapping there prevents oscillation around it.
				if (direction * newDir < 0f)
				{
					movementPos = selectionIndex;
					movementVel = 0f;
				}
			}
		}

		/// <summary>
		/// Render method
		/// </summary>
		/// <param name="elapsedInSecs">seconds since the last update call</param>
		public override void Render(float elapsedInSecs)
		{
			int highlightIndex, secondHighlightIndex;
			GetHighlightIndexes(out highlightIndex, out secondHighlightIndex);

			// The two highlighted sets are skipped here and drawn after the rest so they overlap
			// their neighbours instead of being covered.
			for (int i = 0; i < numLevelSets; ++i)
			{
				if (i == highlightIndex || i == secondHighlightIndex)
					continue;

				RenderLevelSetImage(i, NotSelectedScale);
			}

			// The second highlight is drawn before the main one so the nearer image ends on top.
			if (secondHighlightIndex >= 0 && secondHighlightIndex < numLevelSets)
			{
				float diff = Math.Abs(secondHighlightIndex - movementPos);
				diff = MathHelper.Clamp(diff, 0f, 1f);
				// Scale blends linearly from 1 at the exact position down to NotSelectedScale one
				// set away; with 0.4 and a distance of 0.5 this gives 0.7.
				float scale = 1f - diff + diff * NotSelectedScale;
				RenderLevelSetImage(secondHighlightIndex, scale);
			}

			if (highlightIndex >= 0 && highlightIndex < numLevelSets)
			{
				float diff = Math.Abs(highlightIndex - movementPos);
				diff = MathHelper.Clamp(diff, 0f, 1f);
				float scale = 1f - diff + diff * NotSelectedScale;
				RenderLevelSetImage(highlightIndex, scale);
			}

			RenderLevelSetName();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Find the highest level with a score and select it
		/// </summary>
		/// <param name="gameMode"></param>
		public void SelectLastLevelWithScore(GameType gameMode)
		{
			// not counting the first set
			selectionIndex = 0;
			// Set i is judged by its last level, index i * 15 - 1, e.g. set 2 by level 29; set 0
			// is selected by default and never checked.
			for (int i = 1; i < numLevelSets; ++i)
			{
				int indexLevel = i * LevelManager.NumLevelsPerChapter - 1;
				// Levels are always read from the normal game list, whatever the given mode.
				LevelUserRecords levelInfo = User.GetLevelInfo(LevelManager.Instance.NormalGameLevels[indexLevel].Name);
				if (gameMode == GameType.NormalGame && levelInfo.BestScoreNormal == 0)
					return;
				if (gameMode == GameType.TimeTrial && levelInfo.BestScoreTimeTrial == 0)
					return;
				if (gameMode == GameType.CoinsGame && levelInfo.BestScoreCoinsGame == 0)
					return;
				selectionIndex = i;
			}
		}

		#region Render
		// returns the indexes of the highlighted level sets
		private void GetHighlightIndexes(out int highlightIndex,
			out int secondHighlightIndex)
		{
			// The fractional part of movementPos decides which two sets are drawn on top; for 2.7
			// it is 0.7, so set 3 is the main highlight and set 2 the second.
			float modulo = movementPos % 1f;
			bool integerOne = modulo == 0f;

			// Exactly on a set only that one is enlarged; -1 marks the second highlight as absent
			// and Render skips it by its range check.
			if (integerOne)
			{
				highlightIndex = (int)movementPos;
				secondHighlightIndex = -1;
				return;
			}

			// scrolling down
			if (modulo >= 0.5f)
			{
				secondHighlightIndex = (int)movementPos;
				highlightIndex = secondHighlightIndex + 1;
				return;
			}
			
			// scrolling up
			highlightIndex = (int)movementPos;
			// Below one half the lower index is nearer and is the main highlight; for 2.3 set 2 is
			// main and set 3 second.
			secondHighlightIndex = highlightIndex + 1;
		}

		// position of the level image
		private Vector2 GetPosForLevelImage(int index)
		{
			// proportion of the width taken by one image
			float prop = NotSelectedScale * size.X + DistBetweenImages;

			// final x with a slight displacement at the end
			float x = index - movementPos;
			float y = 0f;
			// y is the offset clamped to -1..1, adding up to 0.15 extra spacing so the neighbours
			// clear the enlarged central image.
			if (x < 0)
				y = Math.Max(-1f, x);
			else
				y = Math.Min(1f, x);

			// position of the image
			Vector2 pos = center + new Vector2(x * prop + y * 0.15f, 0f);
			
			return pos;
		}

		// renders a level set image. Scale shouldn't be less than 0
		private void RenderLevelSetImage(int levelSetIndex, float scale)
		{
			float levelSetVisibilityProportion = 1f - HidingProportion;

			// Tint brightness follows scale, so smaller, farther images look darker; alpha follows
			// how far the control is hidden.
			float alpha = MathHelper.Clamp(scale, 0f, 1f);
			Color tint = new Color(alpha, alpha, alpha, levelSetVisibilityProportion);
			int imageWidth = (int)(scale * size.X * screen.WindowRect.Width);
			// Images are square, sized from the width only, so Size.Y plays no part in their
			// height.
			int imageHeight = imageWidth;
			Vector2 _pos = GetPosForLevelImage(levelSetIndex);
			int lsx = screen.WindowRect.X + (int)(_pos.X * screen.WindowRect.Width) - imageWidth / 2;
			int lsy = screen.WindowRect.Y + (int)(_pos.Y * screen.WindowRect.Height) - imageHeight / 2;
			screen.SpriteBatch.Draw(levelSetImages[levelSetIndex],
				new Rectangle(lsx, lsy, imageWidth, imageHeight),
				tint);

			// draw locked image on top
			bool unlocked = User.IsChapterUnlocked(GameMode, levelSetIndex);
			if (!unlocked)
			{
				imageWidth = (int)(DefaultLockedImageSize * imageWidth);
				imageHeight = (int)(DefaultLockedImageSize * imageHeight);
				// The padlock is half the image size and moved 2% of the window width to the left
				// of the image centre.
				lsx = screen.WindowRect.X + (int)((_pos.X + -0.02f) * screen.WindowRect.Width) - imageWidth / 2;
				lsy = screen.WindowRect.Y + (int)(_pos.Y * screen.WindowRect.Height) - imageHeight / 2;

				screen.SpriteBatch.Draw(lockedImage,
					new Rectangle(lsx, lsy, imageWidth, imageHeight),
					tint);
			}
		}

		// renders the text with the name of the current chapter
		private void RenderLevelSetName()
		{
			float levelSetVisibilityProportion = 1f - HidingProportion;
			Color c = new Color(TextColor.R, TextColor.G, TextColor.B, (int)(255f * levelSetVisibilityProportion));
			string levelSetName;
			if (gameMode == GameType.CoinsGame)
				levelSetName = LocalizationManager.Instance["ID_COINS_CHAPTER_" + selectionIndex.ToString()];
			else
				levelSetName = LocalizationManager.Instance["ID_ADVENTURE_CHAPTER_" + selectionIndex.ToString() + "_NAME"];
			// The localized value is looked up a second time, so the first entry must hold another
			// localization key and not the final text.
			levelSetName = LocalizationManager.Instance[levelSetName];
			Vector2 fontSize = font.MeasureString(levelSetName);

			// The name sits 0.1 of the window height above the top of the control area, its
			// baseline on that line and centred horizontally.
			float levelSetCenterRelY = center.Y - 0.5f * size.Y - 0.1f;
			float lsx = center.X * screen.WindowRect.Width;
			float lsy = levelSetCenterRelY * screen.WindowRect.Height;
			float lpx = lsx - 0.5f * fontSize.X;
			float lpy = lsy - fontSize.Y;

			screen.SpriteBatch.DrawString(font, levelSetName, new Vector2(lpx, lpy), c);
		}
		#endregion

		protected void UpdateTouchScreen(float deltaTime)
		{
		}
		#endregion

		#region Event handlers
		public void OnKeyReleasedEvent(object sender, KeyEventArgs args)
		{
			if (args.key == Microsoft.Xna.Framework.Input.Keys.Left)
			{
				// Keyboard and gamepad wrap around at both ends, while mouse drags and taps clamp
				// at the first and last set.
				selectionIndex =
					selectionIndex != 0
					? selectionIndex - 1
					: numLevelSets - 1;
				if (SelectedLevelChangedEvent != null)
					SelectedLevelChangedEvent(this, null);
			}
			else if (args.key == Microsoft.Xna.Framework.Input.Keys.Right)
			{
				// The modulo wraps the last set to the first; with zero sets it throws
				// DivideByZeroException.
				selectionIndex =
					(selectionIndex + 1) % numLevelSets;
				if (SelectedLevelChangedEvent != null)
					SelectedLevelChangedEvent(this, null);
			}
			else if (args.key == Microsoft.Xna.Framework.Input.Keys.Enter)
			{
				if (LevelSelectedEvent != null)
					LevelSelectedEvent(this, null);
				return;
			}
		}

		override public void OnMouseUpdateEvent(object sender, MouseEventArgs args)
		{
			// A drag must cover 17.5% of the window width within the last ten mouse samples to
			// change the set.
			float dragMinDist = 0.175f * screen.WindowRect.Width;

			if (!args.leftButton)
			{
				trackingMouse = false;
				return;
			}

			// if mouse has been recently pressed
			if (!trackingMouse)
			{
				trackingMouse = true;
				trackedInitialPos = new Vector2(args.X, args.Y);
				lastTrackedPositions.Clear();
			}

			lastTrackedPositions.Add(new Vector2(args.X, args.Y));
			if (lastTrackedPositions.Count > 10)
				lastTrackedPositions.RemoveAt(0);
			// Measures only the horizontal travel across the retained samples, so a slow drag
			// spread over more samples may never reach the threshold.
			float dx = lastTrackedPositions[lastTrackedPositions.Count - 1].X - lastTrackedPositions[0].X;
			// Dragging right moves to the previous set, following the finger; the history is
			// restarted so one long drag can step several sets.
			if (dx > dragMinDist)
			{
				selectionIndex = Math.Max(selectionIndex - 1, 0);
				this.trackingMouse = true;
				trackedInitialPos = new Vector2(args.X, args.Y);
				lastTrackedPositions.Clear();
			}
			else if (dx < -dragMinDist)
			{
				selectionIndex = Math.Min(selectionIndex + 1, numLevelSets - 1);
				this.trackingMouse = true;
				trackedInitialPos = new Vector2(args.X, args.Y);
				lastTrackedPositions.Clear();
			}
		}

		override public void OnLeftMouseButtonReleasedEvent(object sender, MouseEventArgs args)
		{
			if (inputType != InputType.Touch)
				return;
			
			// prevent more than 75 pixels distance of movement when clicked
			float distSquared = (args.X - trackedInitialPos.X) * (args.X - trackedInitialPos.X) + (args.Y - trackedInitialPos.Y) * (args.Y - trackedInitialPos.Y);
			// A press that moved more than 75 pixels is treated as a drag, not a tap on the
			// carousel.
			if (trackingMouse && distSquared > 75 * 75)
				return;

			// where the center is
			float buttonWidth = size.X * screen.WindowRect.Width;
			float buttonHeight = buttonWidth;
			float left = center.X * screen.WindowRect.Width - 0.5f * buttonWidth;
			float top = center.Y * screen.WindowRect.Height - 0.5f * buttonHeight;
			float right = left + buttonWidth;
			float bottom = top + buttonHeight;

			Vector2 clickedPos = new Vector2((float)args.X, (float)args.Y);
			// Taps count only inside the vertical band of the central image; outside it, only the
			// outer 20% on either side change the selection.
			if (clickedPos.Y >= top && clickedPos.Y <= bottom)
			{
				if (clickedPos.X >= left && clickedPos.X <= right)
				{
					if (LevelSelectedEvent != null)
						LevelSelectedEvent(this, null);
				}
				else	// x is outside
				{
					float leftArrowX = 0.2f * screen.WindowRect.Width;
					float rightArrowX = 0.8f * screen.WindowRect.Width;
					if (clickedPos.X < leftArrowX)
					{
						selectionIndex = Math.Max(selectionIndex - 1, 0);
					}
					else if (clickedPos.X > rightArrowX)
					{
						selectionIndex = Math.Min(selectionIndex + 1, numLevelSets - 1);
					}
				}
			}
		}

		public void OnGamepadUpdateEvent(object sender, GamePadEventArgs args)
		{
			if (args.inputType != inputType)
				return;

			if (args.leftThumbStick.X < -0.5f || args.DPadLeft)
			{
				// Moves once on first press, then again every 0.5 s while held, because the timer
				// resets to zero at that point.
				if (timerPressingLeftRightDir == 0f)
				{
					selectionIndex =
						selectionIndex != 0
						? selectionIndex - 1
						: numLevelSets - 1;
					if (SelectedLevelChangedEvent != null)
						SelectedLevelChangedEvent(this, null);
				}
				timerPressingLeftRightDir += args.timeElapsed;
				if (timerPressingLeftRightDir >= TimePressingDirToChangeFocus)
					timerPressingLeftRightDir = 0f;
			}
			else if (args.leftThumbStick.X > 0.5f || args.DPadRight)
			{
				if (timerPressingLeftRightDir == 0f)
				{
					selectionIndex =
						(selectionIndex + 1) % numLevelSets;
					if (SelectedLevelChangedEvent != null)
						SelectedLevelChangedEvent(this, null);
				}
				timerPressingLeftRightDir += args.timeElapsed;
				if (timerPressingLeftRightDir >= TimePressingDirToChangeFocus)
					timerPressingLeftRightDir = 0f;
			}
			else
			{
				// Releasing the direction clears the timer so the next press moves at once.
				timerPressingLeftRightDir = 0f;
			}
		}

		public void OnAButtonReleasedEvent(object sender, GamePadEventArgs args)
		{
			// it's important to check for LevelSelectedEvent(null) in order
			// to avoid a null reference exception
			if (LevelSelectedEvent != null)
				LevelSelectedEvent(this, null);
		}
	}
	#endregion
}
