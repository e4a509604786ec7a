/*
 * Shows one string from a list at a time inside a background rectangle, with a left and a right
 * arrow Button beside it that step the selection backwards or forwards and wrap around at the
 * ends. The selection can also be stepped with the Left/Right keys, which are subscribed only when
 * the input manager has the mouse disabled, or with the gamepad whose InputType activated the box;
 * keyboard and gamepad steps also play a sound. Each change of selectedIndex, where -1 means
 * nothing is selected, goes with a raise of SelectedElementChangedEvent. LoadResources must run
 * before Activate, Update and Render, since it creates the two arrows those methods pass
 * activation, callbacks, updates and drawing on to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.GUI2D;
using Shared.Graphics;
using Shared.Input;
using Shared.Utils;

namespace Shared.GUI2D
{
    public class ComboBox : BasicControl
    {

        /// <summary>
        /// Arrow buttons are treated as squares of this many pixels before scaling; LoadResources
        /// uses this width both for their size and for centring them vertically on the box.
        /// </summary>
        private const int ARROW_IMAGE_WIDTH = 64;
        private const int ARROW_IMAGE_HEIGHT = 64;

        private string backImagePath = null;
        private string fontName;

        private Texture2D backImage;
        private SpriteFont font;
        private List<string> options = null;

        private Button leftArrow = null;
        private Button rightArrow = null;

        /// <summary>
        /// (-1,-1) means no explicit size, so Render falls back to the background image's own pixel
        /// size while either component is not positive; the plain-colour constructor replaces it
        /// with fractions of the window.
        /// </summary>
        private Vector2 size = new Vector2(-1, -1);
        /// <summary>
        /// Top-left corner of the box as fractions of the window rectangle on each axis.
        /// </summary>
        private Vector2 pos;

        private Color textColor = Color.White;
        /// <summary>
        /// Used as the background tint while focused; with the image constructor it stays White, so
        /// the image is drawn in its own colours.
        /// </summary>
        private Color backgroundColor = Color.White;
        /// <summary>
        /// Tint used while not focused; Gray for the image constructor, derived from
        /// backgroundColor in the plain-colour constructor.
        /// </summary>
        private Color grayedBackgroundColor = Color.Gray;
        private SoundEffect selectedElemChangedSound = GUISounds.ListBoxSelectionChangeSound;
        private Color focusedColor = new Color(255, 224, 224);

        // used only for gamepad hold commands
        private float timePressingGamePadButton = 0.0f;
        /// <summary>
        /// Hold threshold in seconds, passed to the gamepad helper together with the accumulated
        /// hold time above.
        /// </summary>
        private float timePressingGamePadButtonToRepeat = 0.5f;

        /// <summary>
        /// -1 means no selection; any other value indexes options.
        /// </summary>
        private int selectedIndex = -1;

        /// <summary>
        /// Null or empty lists are ignored and the previous list is kept; after a new list is
        /// stored, the range check sets a selection past its end to -1.
        /// </summary>
        public List<string> Options
        {
            get
            {
                return options;
            }
            set
            {
                if (value != null && value.Count > 0)
                {
                    options = value;

                    CheckSelectionInRange();
                }
            }
        }

        /// <summary>
        /// Assigning the current value does nothing; otherwise the value is stored and
        /// range-checked (below -1 or at or past Count becomes -1) before the event is raised, so
        /// handlers read the corrected index.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                if (selectedIndex != value)
                {
                    selectedIndex = value;

                    CheckSelectionInRange();

                    // fire event
                    if (SelectedElementChangedEvent != null)
                    {
                        SelectedElementChangedEvent(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Null when nothing is selected; otherwise it indexes options directly, so it relies on
        /// selectedIndex already being in range.
        /// </summary>
        public string SelectedElement
        {
            get
            {
                if (selectedIndex >= 0)
                {
                    return options[selectedIndex];
                }

                return null;
            }
        }

        public Color TextColor
        {
            get { return textColor; }
            set { textColor = value; }
        }

        public SoundEffect SelectedElemChangedSound
        {
            get
            {
                return selectedElemChangedSound;
            }
            set
            {
                selectedElemChangedSound = value;
            }
        }

        public Vector2 Pos
        {
            get { return pos; }
            set { pos = value; }
        }

        /// <summary>
        /// The getter reads the base field; the setter also pushes the value to both arrows, once
        /// they exist, so they slide with the box.
        /// </summary>
        public override Vector2 HidingOffset
        {
            get
            {
                return hidingOffset;
            }
            set
            {
                base.HidingOffset = value;

                if (leftArrow != null)
                    leftArrow.HidingOffset = value;

                if (rightArrow != null)
                    rightArrow.HidingOffset = value;
            }
        }

        /// <summary>
        /// Forwarded to the arrows for the same reason as HidingOffset.
        /// </summary>
        public override float HidingProportion
        {
            get
            {
                return hidingProportion;
            }
            set
            {
                base.HidingProportion = value;

                if (leftArrow != null)
                    leftArrow.HidingProportion = value;

                if (rightArrow != null)
                    rightArrow.HidingProportion = value;
            }
        }


        public event OnSelectedElemChange SelectedElementChangedEvent;

        /// <summary>
        /// This form of the combo box uses an image. The position of the image is just the top left.
        /// </summary>
        /// <param name="screen"></param>
        /// <param name="pos"></param>
        /// <param name="fontName"></param>
        /// <param name="backImagePath"></param>
        /// <param name="textColor"></param>
        /// <param name="options"></param>
        public ComboBox(Screen screen, Vector2 pos, string fontName, string backImagePath, Color textColor, List<string> options)
            : base(screen)
        {
            // size keeps its (-1,-1) default, so the box takes the dimensions of the loaded
            // background image.
            this.pos = pos;
            this.backImagePath = backImagePath;
            this.fontName = fontName;
            this.textColor = textColor;
            this.options = options;
        }


        /// <summary>
        /// Form of the combo box that does NOT use an image. The background color of the combo box is plain.
        /// </summary>
        /// <param name="screen"></param>
        /// <param name="pos"></param>
        /// <param name="size"></param>
        /// <param name="fontName"></param>
        /// <param name="backgroundColor"></param>
        /// <param name="textColor"></param>
        /// <param name="options"></param>
        public ComboBox(Screen screen, Vector2 pos, Vector2 size, string fontName, Color backgroundColor, Color textColor, List<string> options)
            :base (screen)
        {
            this.pos = pos;
            this.size = size;

            this.backgroundColor = backgroundColor;
            this.fontName = fontName;
            this.textColor = textColor;
            this.options = options;

            // An empty path makes LoadResources use the shared plain texture, which Render tints
            // with backgroundColor.
            backImagePath = "";

            // The colour counts as light if any channel is at least 128.
            bool binLightColor = backgroundColor.R >= 128 || backgroundColor.G >= 128 || backgroundColor.B >= 128;

            // Light colours are halved toward black and dark ones averaged with white to give the
            // unfocused shade: (200,100,50) becomes (100,50,25) and (40,40,40) becomes about
            // (148,148,148).
            grayedBackgroundColor = binLightColor ? new Color(0.5f * backgroundColor.ToVector3()) : new Color(0.5f * ((backgroundColor).ToVector3() + new Vector3(1, 1, 1)));
        }


        public override void LoadResources()
        {
            // A non-empty path loads that texture; null or empty uses the plain texture instead.
            if (backImagePath != null && backImagePath != "")
            {
                backImage = screen.ContentManager.Load<Texture2D>(backImagePath);
            }
            else
            {
                backImage = PlainColorTexture.PlainTexture;
            }
            
            font = screen.ContentManager.Load<SpriteFont>(fontName);

            // Box size in pixels: the image's own size, or the size fractions times the window,
            // e.g. size (0.25,0.1) in a 1280x720 window gives 320x72.
            float width = backImagePath != null && backImagePath != "" ? backImage.Width : screen.WindowRect.Width * size.X;
            float height = backImagePath != null && backImagePath != "" ? backImage.Height : screen.WindowRect.Height * size.Y;

            // create buttons for selecting
            float arrowWidth = ARROW_IMAGE_WIDTH;
            // The arrows are scaled by the same factor Render applies to the text.
            float scale = GetScaleFactor();

            // final scaled width of the arrow
            arrowWidth *= scale;

            // vertical position (same for the two buttons)
            float arrowVerticalPos = 0.5f*(height - arrowWidth)/screen.WindowRect.Height;

            // horizontal button positions (on the border to the left and to the right)
            float leftButtonHorizontalPos = -arrowWidth/screen.WindowRect.Width;

            // Arrow positions are window fractions: the vertical one centres the arrow on the box
            // height (height 100 px, arrow 64 px, window height 720 gives 0.5*36/720 = 0.025), and
            // the left arrow is shifted left by its own width so its right edge meets the box's
            // left edge.
            leftArrow = new Button(screen,
                new[]
                    {
                        "Buttons/Arrow_Left_Normal",
                        "Buttons/Arrow_Left_Focused",
                        "Buttons/Arrow_Left_Pressed"
                    },
                new Vector2(pos.X + leftButtonHorizontalPos, pos.Y + arrowVerticalPos));
            
            // Each arrow loads its textures and copies the current hiding offset here, because the
            // HidingOffset setter only forwards to arrows that already exist.
            leftArrow.LoadResources();
            leftArrow.HidingOffset = hidingOffset;

            // The right arrow starts exactly at the box's right edge.
            float rightButtonHorizontalPos = width/screen.WindowRect.Width;

            rightArrow = new Button(screen,
                                    new[]
                                        {
                                            "Buttons/Arrow_Right_Normal",
                                            "Buttons/Arrow_Right_Focused",
                                            "Buttons/Arrow_Right_Pressed"
                                        },
                                    new Vector2(pos.X + rightButtonHorizontalPos, pos.Y + arrowVerticalPos));

            rightArrow.LoadResources();
            rightArrow.HidingOffset = hidingOffset;
        }

        /// <summary>
        /// The arrows are activated first, and inputType is stored before registering because the
        /// keyboard and gamepad handlers filter on it.
        /// </summary>
        public override void Activate(InputType inputType)
        {
            leftArrow.Activate(inputType);
            rightArrow.Activate(inputType);

            active = true;

            this.inputType = inputType;

            RegisterCallbacks();
        }

        /// <summary>
        /// Undoes Activate in reverse: all callbacks, including the arrows' own, are removed before
        /// the arrows are deactivated.
        /// </summary>
        public override void Deactivate()
        {
            UnregisterCallbacks();
            active = false;

            leftArrow.Deactivate();
            rightArrow.Deactivate();
        }

        public override void Render(float elapsedInSecs)
        {
            if (!visible)
            {
                return;
            }

            float scale = GetScaleFactor();

            // The drawn position is pos shifted by the hiding offset times the hiding proportion,
            // then converted to pixels inside the window rectangle.
            Vector2 hiding_pos = pos;
            hiding_pos += hidingProportion * hidingOffset;

            int x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * hiding_pos.X);
            int y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * hiding_pos.Y);

            Rectangle rect;

            // if no size is given to use (at least positive values), we use the image to do so
            if (size.X <= 0 || size.Y <= 0)
            {
                rect = new Rectangle(x, y, backImage.Width, backImage.Height);
            }
            else // if size is defined, we use it
            {
                rect = new Rectangle(x, y, (int)Math.Round(screen.WindowRect.Width * size.X), (int)Math.Round(screen.WindowRect.Height * size.Y));
            }

            // background
            var color = Focus ? backgroundColor : grayedBackgroundColor;

            // A focused box is tinted with backgroundColor and any other with the grayed colour.
            screen.SpriteBatch.Draw(backImage, rect, color);


            // text
            // only if index is in range
            if (selectedIndex > -1 && selectedIndex < options.Count)
            {
                // The text is measured, scaled like the draw call below, and moved back by half
                // its size so it is centred in the rectangle.
                Vector2 centerRect = new Vector2(rect.Center.X, rect.Center.Y);
                Vector2 textSize = font.MeasureString(SelectedElement);

                textSize *= scale;

                Vector2 position = centerRect - 0.5f * textSize;

                screen.SpriteBatch.DrawString(font, SelectedElement,
                                                position, textColor,
                                                0.0f, new Vector2(0, 0), scale, SpriteEffects.None, 0.0f);
            }

            leftArrow.Render(elapsedInSecs);
            rightArrow.Render(elapsedInSecs);
        }

        public override void Update(float elapsedInSecs)
        {
            // Checked every frame because Options hands out the live list, which callers may
            // shrink; an index left past the end becomes -1.
            CheckSelectionInRange();

            leftArrow.Update(elapsedInSecs);
            rightArrow.Update(elapsedInSecs);
        }

        public override void GainFocus()
        {
            focused = true;
        }

        public override void LoseFocus()
        {
            focused = false;
        }

        /// <summary>
        /// Registers the arrows' own callbacks as well as this box's handlers for their presses;
        /// UnregisterCallbacks tests the same MouseEnabled flag, so the key subscription is removed
        /// only while that flag has the value it had here.
        /// </summary>
        public override void RegisterCallbacks()
        {
            leftArrow.RegisterCallbacks();
            rightArrow.RegisterCallbacks();

            leftArrow.ButtonPressedEvent += OnLeftArrowButton;
            rightArrow.ButtonPressedEvent += OnRightArrowButton;

            screen.InputManager.GamePadUpdateEvent += OnGamePadUpdate;

            if (!screen.InputManager.MouseEnabled)
            {
                screen.InputManager.KeyReleasedEvent += OnKeyReleased;
            }
        }

        public override void UnregisterCallbacks()
        {
            leftArrow.UnregisterCallbacks();
            rightArrow.UnregisterCallbacks();

            leftArrow.ButtonPressedEvent -= OnLeftArrowButton;
            rightArrow.ButtonPressedEvent -= OnRightArrowButton;

            screen.InputManager.GamePadUpdateEvent -= OnGamePadUpdate;

            if (!screen.InputManager.MouseEnabled)
            {
                screen.InputManager.KeyReleasedEvent -= OnKeyReleased;
            }
        }

        /// <summary>
        /// -1 is accepted; anything below it or at or past Count is reset to -1 with the event
        /// raised, and with an empty list every index except -1 is reset.
        /// </summary>
        private void CheckSelectionInRange()
        {
            if (selectedIndex >= options.Count || selectedIndex < -1)
            {
                if (selectedIndex != -1)
                {
                    selectedIndex = -1;

                    // fire event
                    if (SelectedElementChangedEvent != null)
                    {
                        SelectedElementChangedEvent(this, null);
                    }
                }
            }
        }


        // event responses

        public void OnLeftArrowButton(object sender, EventArgs args)
        {
            // Steps back with wrap-around: from 0, or from -1 with nothing selected, the index
            // becomes the last option.
            if (options.Count == 0)
            {
                return;
            }

            selectedIndex = selectedIndex - 1;

            if (selectedIndex < 0)
            {
                selectedIndex = options.Count - 1;
            }

            // fire event
            if (SelectedElementChangedEvent != null)
            {
                SelectedElementChangedEvent(this, null);
            }

        }

        /// <summary>
        /// Steps forward with wrap-around: from -1 the index becomes 0, and from the last option it
        /// returns to 0.
        /// </summary>
        public void OnRightArrowButton(object sender, EventArgs args)
        {
            if (options.Count == 0)
            {
                return;
            }

            selectedIndex = selectedIndex + 1;

            if (selectedIndex >= options.Count)
            {
                selectedIndex = 0;
            }

            // fire event
            if (SelectedElementChangedEvent != null)
            {
                SelectedElementChangedEvent(this, null);
            }
        }


        /// <summary>
        /// Acts only while focused, enabled, with a non-empty list and when activated with keyboard
        /// input; the same wrap rules as the arrows apply, plus the change sound.
        /// </summary>
        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            if (!focused || !enabled || options.Count <= 0 || inputType != InputType.Keyboard)
            {
                return;
            }

            if (args.key == Keys.Left)
            {
                selectedIndex = selectedIndex - 1;

                if (selectedIndex < 0)
                {
                    selectedIndex = options.Count - 1;
                }

                GUISounds.Play(selectedElemChangedSound);

                // fire event
                if (SelectedElementChangedEvent != null)
                {
                    SelectedElementChangedEvent(this, null);
                }

            }
            else if (args.key == Keys.Right)
            {
                selectedIndex = selectedIndex + 1;

                if (selectedIndex >= options.Count)
                {
                    selectedIndex = 0;
                }
                GUISounds.Play(selectedElemChangedSound);

                // fire event
                if (SelectedElementChangedEvent != null)
                {
                    SelectedElementChangedEvent(this, null);
                }
            }
        }

        public void OnGamePadUpdate(object sender, GamePadEventArgs args)
		{
            // Only the pad (InputType) that activated this box can change it; args.playerIndex is
            // also an InputType, so the two are compared directly.
            if (!focused || !enabled || options.Count <= 0 || inputType != args.playerIndex)
			{
				return;
			}
			
            int rightOrLeft;
            
            // The hold time is a field so it carries across updates; it is passed by reference
            // with the 0.5 s threshold, and the helper's result of 1 steps forward, any other
            // non-zero value steps back, and 0 leaves the selection alone.
            XboxControllerHelper.CheckGamePadLeftAndRight(args, timePressingGamePadButtonToRepeat, out rightOrLeft, ref timePressingGamePadButton);

            if (rightOrLeft != 0)
            {
                if (rightOrLeft == 1)
                {
                    selectedIndex = selectedIndex + 1;

                    if (selectedIndex >= options.Count)
                    {
                        selectedIndex = 0;
                    }
                }
                else
                {
                    selectedIndex = selectedIndex - 1;

                    if (selectedIndex < 0)
                    {
                        selectedIndex = options.Count - 1;
                    }
                }

                GUISounds.Play(selectedElemChangedSound);

                // fire event
                if (SelectedElementChangedEvent != null)
                {
                    SelectedElementChangedEvent(this, null);
                }
            }
		}
    }
}
