/*
 * Single- or multi-line text entry that edits its text on key-release events and draws it over a
 * tinted rectangle with a blinking cursor. Left and Right move the cursor, Backspace and Delete
 * remove characters, and Up and Down are consumed without effect. Any other key is turned into a
 * character through the Windows ToAscii call using the current keyboard state and inserted at the
 * cursor while the text is shorter than MaxSizeText. Update toggles the cursor every half second
 * and clamps it into the text, and MessageBoxTextChangedEvent is raised when a key release leaves
 * the text different; LoadResources must run before Render, which needs the font and the
 * background texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Shared.GUI2D;
using Shared.Graphics;
using Shared.Input;
using System.Runtime.InteropServices;

namespace Shared.GUI2D
{
    public class TextBox : BasicControl
    {
        /// <summary>
        /// Win32 call that translates a virtual-key code plus a 256-byte keyboard state into a
        /// character, so this control only works on Windows.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern unsafe int ToAscii(
            int VirtualKey,
            int ScanCode,
            byte* lpKeyState,
            ref uint lpChar,
            int uFlags);

        /// <summary>
        /// Fills the 256-byte buffer with the state of every virtual key, so Shift and Caps Lock
        /// affect the character ToAscii returns.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern unsafe int GetKeyboardState(byte* lpKeyState);

        // resources

        protected string fontName;
        protected SpriteFont font;

        // attributes

        protected string text = "";
        /// <summary>
        /// Insertion stops once text reaches this length; the editing keys still work when it is
        /// full.
        /// </summary>
        protected int maxSizeText = 1;

        protected Color backgroundCol = Color.White;
        protected Color textCol = Color.Black;

        /// <summary>
        /// A 4x4 white texture built in LoadResources, so drawing it tinted with backgroundCol
        /// gives a plain box of that colour.
        /// </summary>
        Texture2D background;

        /// <summary>
        /// Position and size are fractions of the window rectangle.
        /// </summary>
        Vector2 pos;
        Vector2 size;

        // cursor
        public const float CursorStatesTime = 0.5f; // seconds for each state, visible and invisible
        protected bool drawingCursor = true; // we begin visible
        /// <summary>
        /// Index into text from 0 to text.Length; characters are inserted before it.
        /// </summary>
        protected int cursorPos = 0;
	    /// <summary>
	    /// Seconds spent in the current blink state.
	    /// </summary>
	    protected float timeInCursorState = 0;


        /// <summary>
        /// When false, Enter produces no character.
        /// </summary>
        bool multiline = false;

        public SpriteFont Font
        {
            get { return font; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public Vector2 Pos
        {
            get { return pos; }
            set { pos = value; }
        }

        public Vector2 Size
        {
            get { return size; }
            set { size = value; }
        }

        public int MaxSizeText
        {
            get { return maxSizeText; }
            set { maxSizeText = value; }
        }

        public Color BackgroundColor
        {
            get { return backgroundCol; }
            set { backgroundCol = value; }
        }

        public Color TextColor
        {
            get { return textCol; }
            set { textCol = value; }
        }

        public bool Multiline
        {
            get { return multiline; }
            set { multiline = value; }
        }

        /// <summary>
        /// Raised with null arguments after a key release that changes text.
        /// </summary>
        public event OnButtonPressed MessageBoxTextChangedEvent;

        public TextBox(Screen screen, string fontName, Vector2 pos, Vector2 size, int maxNumLetters, Color backgroundCol, Color textCol)
            : base(screen)
        {
            this.fontName = fontName;

            this.pos = pos;
            this.size = size;

            this.maxSizeText = maxNumLetters;
            this.backgroundCol = backgroundCol;
            this.textCol = textCol;
        }

        public TextBox(Screen screen, string fontName, Vector2 pos, Vector2 size, int maxNumLetters)
            : base(screen)
        {
            this.fontName = fontName;

            this.pos = pos;
            this.size = size;

            this.maxSizeText = maxNumLetters;
        }


        public override void LoadResources()
        {
            font = screen.ContentManager.Load<SpriteFont>(fontName);

            background = new Texture2D(screen.GraphicsDevice, 4, 4, false, SurfaceFormat.Color);

            var pixels = new Color[16];

            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Color.White;
            }

            background.SetData(pixels);
        }

        /// <summary>
        /// Each activation puts the cursor at the start of the text, visible, with a fresh blink
        /// timer.
        /// </summary>
        public override void Activate(InputType inputType)
        {
            active = true;

            this.inputType = inputType;

            cursorPos = 0;
	        drawingCursor = true;
	        timeInCursorState = 0;

            RegisterCallbacks();
        }

        public override void Deactivate()
        {
            UnregisterCallbacks();
            active = false;
        }

        public override void Render(float elapsedInSecs)
        {
            // The box in pixels, from the window-fraction position and size.
            int x = screen.WindowRect.X + (int)Math.Round(screen.WindowRect.Width * pos.X);
            int y = screen.WindowRect.Y + (int)Math.Round(screen.WindowRect.Height * pos.Y);
            int w = (int) Math.Round(screen.WindowRect.Width*size.X);
            int h = (int) Math.Round(screen.WindowRect.Height*size.Y);
            
            screen.SpriteBatch.Draw(background,
                                    new Rectangle(x, y, w, h),
                                    backgroundCol);

            // The text is inset 5 px right and 2 px down from the box corner.
            screen.SpriteBatch.DrawString(font, text,
                                          new Vector2(x + 5, y + 2),
                                          textCol);

            // draw cursor
            if (drawingCursor)
            {
                // The cursor's x is the box's left edge plus the measured width of the text before
                // it, and Substring needs cursorPos to lie within the text.
                var subStr = text.Substring(0, cursorPos);
                var textBeforeCursorSize = font.MeasureString(subStr);

                screen.SpriteBatch.DrawString(font, "|", new Vector2(x + textBeforeCursorSize.X, y), textCol);

            }
        }

        public override void Update(float elapsedInSecs)
        {
            // update animation of cursor
	        timeInCursorState += elapsedInSecs;

	        // Leftover time carries over: two frames of 0.3 s reach 0.6, toggle the cursor and
	        // keep 0.1.
	        if (timeInCursorState > CursorStatesTime)
	        {
		        timeInCursorState -= CursorStatesTime;

		        // state update
		        drawingCursor = !drawingCursor;
	        }

            // clamp cursor along the bounds of the text
	        if (cursorPos < 0) cursorPos = 0;
	        // Text can be replaced by a shorter string through its setter, which leaves cursorPos
	        // unchanged until this clamp runs.
	        if (cursorPos > text.Length) cursorPos = text.Length;
        }

        public override void GainFocus()
        {
            focused = true;
        }

        public override void LoseFocus()
        {
            focused = false;
        }

        public override void RegisterCallbacks()
        {
            screen.InputManager.KeyReleasedEvent += OnKeyReleased;
        }

        public override void UnregisterCallbacks()
        {
            screen.InputManager.KeyReleasedEvent -= OnKeyReleased;
        }

        protected char CharacterFromKey(Shared.Input.KeyEventArgs args)
        {
            // The Keys value is passed as a Windows virtual-key code, which XNA Keys values match,
            // so the same key yields a lower- or upper-case letter depending on the Shift and Caps
            // Lock state.
            char ch = getAsciiCharacter((int)args.key, 0);

            // out of the range actually possible
            if (ch > 127) return (char)0;

            return ch;
        }

        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            // Set by every editing key so that none of them falls through to character insertion.
            bool hasBeenProcessed = false;

            var oldText = text;

            switch (args.key)
            {
                case Keys.Back:
                    {
                        // Backspace removes the character before the cursor and moves the cursor
                        // back by one.
                        if (cursorPos > 0)
                        {
                            // With "abc" and the cursor at 2 this joins "a" and "c" into "ac" and
                            // moves the cursor to 1; at position 0 nothing changes.
                            string beforeCursor = text.Substring(0, cursorPos - 1);
                            string afterCursor = text.Substring(cursorPos);

                            text = beforeCursor + afterCursor;
                            cursorPos--;
                        }

                        hasBeenProcessed = true;

                        break;
                    }

                case Keys.Up: // up arrow: not implemented
                    {
                        hasBeenProcessed = true;
                        break;
                    }

                case Keys.Down: // down arrow: not implemented
                    {
                        hasBeenProcessed = true;
                        break;
                    }

                case Keys.Left:
                    {
                        // The cursor moves within 0..text.Length and never changes the text.
                        cursorPos = Math.Max(0, cursorPos - 1);
                        hasBeenProcessed = true;
                        break;

                    }

                case Keys.Right:
                    {
                        cursorPos = Math.Min(text.Length, cursorPos + 1);
                        hasBeenProcessed = true;
                        break;
                    }

                case Keys.Delete:
                    {
                        // Removes the character at the cursor, so "abc" with the cursor at 1
                        // becomes "ac" and the cursor stays at 1; at the end of the text nothing
                        // changes.
                        if (cursorPos < text.Length)
                        {
                            string beforeCursor = text.Substring(0, cursorPos);
                            string afterCursor = text.Substring(cursorPos + 1);

                            text = beforeCursor + afterCursor;
                        }

                        hasBeenProcessed = true;

                        break;
                    }

            }

            // Other keys insert only while the text is shorter than maxSizeText, so with the
            // default of 1 a single character fits.
            if (!hasBeenProcessed && text.Length < maxSizeText)
            {
                // regular character
                var ch = CharacterFromKey(args);

                // 0 means no translation or a result outside 7-bit ASCII.
                if (ch != 0)
                {
                    // Enter arrives as carriage return and is stored as '\n', which is kept only
                    // in multiline mode.
                    if (ch == '\r') ch = '\n';

                    if (multiline || ch != '\n')
                    {
                        // text not empty and cursor not at the end
                        if (cursorPos < text.Length)
                        {
                            string beforeCursor = text.Substring(0, cursorPos);
                            string afterCursor = text.Substring(cursorPos);

                            text = beforeCursor + ch + afterCursor;
                        }
                        else
                        {
                            text = text + ch;
                        }

                        // The cursor moves past the inserted character.
                        cursorPos++;
                    }
                }
            }

            // fire event if something changed
            if (oldText != text && MessageBoxTextChangedEvent != null)
            {
                // Fires only when the text differs, so cursor moves, Up/Down and Backspace at
                // position 0 raise nothing.
                MessageBoxTextChangedEvent(this, null);
            }
        }

        // get the right character from the keycode in an efficient way
        protected unsafe char getAsciiCharacter(int iKeyCode, int iFlags)
        {
            // Stays 0 when ToAscii writes no character.
            uint iChar = 0;

            byte[] iKeyStateByteArr = new byte[256];

            // The array is pinned so the native calls can fill and read it through a pointer; the
            // result is cast to a single char.
            fixed (byte* pKeyState = iKeyStateByteArr)
            {
                GetKeyboardState(pKeyState);
                ToAscii(iKeyCode, iFlags, pKeyState, ref iChar, 0);
            }

            return (char)iChar;
        }
    }
}
