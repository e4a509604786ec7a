#region
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Shared.Input;
#endregion

namespace Shared.GUI2D {

    /// <summary>
    /// Turns held stick or D-pad input into single steps plus a timed auto-repeat, keeping the held
    /// time in the caller's ref variable.
    /// </summary>
    public class XboxControllerHelper {
        // Call every update. Calls the up/down callback if some condition is met, also returns if up or down was true
        public static void CheckGamePadUpAndDown(GamePadEventArgs args, float timePressingGamePadButtonToRepeat, out int goUpOrDown, ref float timePressingGamePadButton) {
            // Reset
            goUpOrDown = 0;
            // A stick deflection above 0.75 counts as pressed, so small drift does not move the
            // selection.
            if (args.DPadUp || args.leftThumbStick.Y > 0.75f) {
                // First time pressed, it will act instantanisly
                if (timePressingGamePadButton == 0) {
                    // -1 means up, toward lower indices. The step fires only while the held time
                    // is exactly 0, which is on the first frame or just after a repeat reset.
                    goUpOrDown = -1;
                }
                // The held time keeps counting across up and down, so switching direction without
                // letting go does not fire a new step until the repeat interval ends.
                timePressingGamePadButton += args.timeElapsed;
            }
            else if (args.DPadDown || args.leftThumbStick.Y < -0.75f) {
                // First time pressed, it will act instantanisly
                if (timePressingGamePadButton == 0) {
                    goUpOrDown = 1;
                }
                timePressingGamePadButton += args.timeElapsed;
            }
            else {
                timePressingGamePadButton = 0;
            }
            // If we have reached the timeout, we reset it again to fire again the callback next update
            if (timePressingGamePadButton > timePressingGamePadButtonToRepeat) {
                // Setting the time back to 0 makes the next frame with the direction still held
                // fire again. This gives one step per repeat interval while held.
                timePressingGamePadButton = 0;
            }
        }

        public static void CheckGamePadLeftAndRight(GamePadEventArgs args, float timePressingGamePadButtonToRepeat, out int goLeftOrRight, ref float timePressingGamePadButton) {
            // Reset
            goLeftOrRight = 0;
            if (args.DPadRight || args.leftThumbStick.X > 0.75f) {
                // First time pressed, it will act instantanisly
                if (timePressingGamePadButton == 0) {
                    goLeftOrRight = 1;
                }
                timePressingGamePadButton += args.timeElapsed;
            }
            else if (args.DPadLeft || args.leftThumbStick.X < -0.75f) {
                // First time pressed, it will act instantanisly
                if (timePressingGamePadButton == 0) {
                    goLeftOrRight = -1;
                }
                timePressingGamePadButton += args.timeElapsed;
            }
            else {
                timePressingGamePadButton = 0;
            }
            // If we have reached the timeout, we reset it again to fire again the callback next update
            if (timePressingGamePadButton > timePressingGamePadButtonToRepeat) {
                timePressingGamePadButton = 0;
            }
        }
    }

    /// <summary>
    /// A fixed number of rows showing a scrolling window into Items, with scroll arrows and mouse
    /// selection. Gamepad selection uses a two-press A flow that takes over pad input while
    /// navigating.
    /// </summary>
    public class ListBox : BasicControl {
        public override bool IsAbsorbingGamePadInputs {
            get { return absorvingGamePadInputs; }
        }

        public SpriteFont Font {
            get { return font; }
            set { font = value; }
        }

        public string FontName {
            get { return fontName; }
        }

        public Color ItemColor {
            get { return itemColor; }
            set { itemColor = value; }
        }

        public Color SelectedItemColor { 
            get { return selectedItemColor; } 
            set { selectedItemColor = value; } 
        }

        public List<string> Items {
            get { return items; }
        }

        public int SelectedItemIndex {
            get { return selectedItemIndex; }
            set {
                // -1 is allowed and means no selection. Setting the same value again does nothing
                // and raises no event.
                if (value < -1 || value >= items.Count || selectedItemIndex == value) {
                    return;
                }
                selectedItemIndex = value;
                if (ListElementSelectedEvent != null) {
                    ListElementSelectedEvent(this, null);
                }
            }
        }
        public string SelectedItem {
            get {
                if (selectedItemIndex >= 0 && selectedItemIndex < items.Count) {
                    return items[selectedItemIndex];
                }
                return null;
            } 
        }

        public int Width {
            get { return listBoxRect.Width; }
        }

        public int Height {
            get { return listBoxRect.Height; }
        }

        public Rectangle ListBoxRectangle {
            get { return listBoxRect; }
        }

        public SoundEffect SelectionSound {
            get { return selectionSound; }
            set { selectionSound = value; }
        }

        private int listShowCapacity = 4;
        private int elemHeight = 20;
        private int elemWidth = 200;
        private Color itemColor = Color.White;
        private Color selectedItemColor = Color.Red;
        private List<string> items = new List<string>();
        private int selectedItemIndex = -1;
        private float timePressingGamePadButtonToRepeat = 0.5f; // Half seconds window to keep a button pressed to keep repeating the action
        private int focusedItemIndex = -1;
        private Color focusedColor = new Color(255, 224, 224);
        private Color focusedItemColor = Color.Blue;
        private Color focusedAndSelectedItemColor = Color.BlueViolet;
        private Button arrowUp;
        private Button arrowDown;
        private Texture2D itemBackground;
        private string fontName;
        private SpriteFont font;
        private int listWindowStartIndex;
        private Vector2 pos;
        private Rectangle listBoxRect;
        private bool registered;
        /// <summary>
        /// Initialised from the shared default, so setting SelectionSound changes only this
        /// instance.
        /// </summary>
        private SoundEffect selectionSound = GUISounds.ListBoxSelectionChangeSound;

        // Cached the gamepad values so this list box cannot be listed on if visible / other seeable list box
        private bool absorvingGamePadInputs;
        private float timePressingGamePadButton;

        public ListBox(Screen screen, Vector2 pos, int width, int listShowCapacity, string fontName) 
            : base(screen) {
            this.listShowCapacity = listShowCapacity;
            this.fontName = fontName;

            this.pos = pos;
            // The font is loaded here rather than in LoadResources because elemHeight, and from it
            // the list height and arrow positions, come from it below.
            font = screen.ContentManager.Load<SpriteFont>(fontName);
            
            elemWidth = width;
            GenerateListElemBackgroundTexture();

            int windowX = screen.WindowRect.X + (int)(pos.X * screen.WindowRect.Width);
            int windowY = screen.WindowRect.Y + (int)(pos.Y * screen.WindowRect.Height);
            // elemHeight has already been set from the font by GenerateListElemBackgroundTexture,
            // so this must come after that call.
            int listBoxPixelHeight = listShowCapacity * elemHeight; // Need to recalculate height
            listBoxRect = new Rectangle(windowX, windowY, width, listBoxPixelHeight);

            // Add arrows as small buttons on the right edge of the list box, top and bottom
            // Note the button draws on the left top corner, not on the center, so need to adjust for that
            float arrowXPos = (width - 28) / (float)screen.WindowRect.Width;
            float arrowYPos = (listBoxPixelHeight - 32) / (float)screen.WindowRect.Height;
            arrowUp = new Button(screen, new string[]{ "Buttons/Arrow_Up_Normal", "Buttons/Arrow_Up_Focused", "Buttons/Arrow_Up_Pressed" },
                new Vector2(pos.X + arrowXPos, pos.Y));
            arrowDown = new Button(screen, new string[]{ "Buttons/Arrow_Down_Normal", "Buttons/Arrow_Down_Focused", "Buttons/Arrow_Down_Pressed" },
                new Vector2(pos.X + arrowXPos, pos.Y + arrowYPos));
        }

        public event OnButtonPressed ListElementSelectedEvent;

        public override void LoadResources() {
            arrowUp.LoadResources();
            arrowDown.LoadResources();
        }

        public override void Activate(InputType inputType) {
            active = true;
            this.inputType = inputType;

            arrowUp.Activate(inputType);
            arrowDown.Activate(inputType);

            RegisterCallbacks();
        }

        public override void Deactivate() {
            UnregisterCallbacks();

            arrowUp.Deactivate();
            arrowDown.Deactivate();

            active = false;
        }

        public override void Render(float elapsedInSecs) {
            // Draw all boxes without text (so is constant, not aligned with the text, changes depending of focus)
            Color boxColor = focused ? focusedColor : Color.White;
            int rectY = listBoxRect.Y;
            for (int i = 0; i < listShowCapacity; i++) {
                screen.SpriteBatch.Draw(itemBackground, new Rectangle(listBoxRect.X, rectY, elemWidth, elemHeight), boxColor);
                rectY += elemHeight;
            }

            // Show values depending on selected item index offset and capacity of menu
            rectY = listBoxRect.Y;
            for (int i = listWindowStartIndex; i < items.Count && i < listWindowStartIndex + listShowCapacity; i++) {
                Color textColor;
                // Being both focused and selected gets its own colour. Otherwise selection takes
                // precedence over focus.
                if (i == selectedItemIndex && i == focusedItemIndex) {
                    textColor = focusedAndSelectedItemColor;
                } else if (i == selectedItemIndex) {
                    textColor = selectedItemColor;
                } else if (i == focusedItemIndex) {
                    textColor = focusedItemColor;
                } else {
                    textColor = itemColor;
                }
                screen.SpriteBatch.DrawString(font, items[i], new Vector2(listBoxRect.X + 6, rectY + 2), textColor);
                rectY += elemHeight;
            }
            
            arrowUp.Render(elapsedInSecs);
            arrowDown.Render(elapsedInSecs);
        }

        public override void Update(float elapsedInSecs) {
            arrowUp.Update(elapsedInSecs);
            arrowDown.Update(elapsedInSecs);

            // Run every frame so that changes made directly to Items cannot leave the window or
            // selection out of range.
            CheckListFitsWindow();
        }

        public override void GainFocus() {
            focused = true;
        }

        public override void LoseFocus() {
            focused = false;
        }

        /// <summary>
        /// The registered flag keeps a repeated Activate from adding handlers twice, which would
        /// fire each one twice.
        /// </summary>
        public override void RegisterCallbacks() {
            if (registered) {
                return;
            }

            // Register input callbacks
            screen.InputManager.MouseUpdateEvent += OnMouseUpdateEvent;
            screen.InputManager.LeftMouseButtonReleasedEvent += OnLeftMouseButtonReleasedEvent;
            
            arrowUp.ButtonPressedEvent += OnArrowUpButton;
            arrowDown.ButtonPressedEvent += OnArrowDownButton;
            
            screen.InputManager.GamePadUpdateEvent += OnGamePadUpdate;
            screen.InputManager.AGamePadButtonReleasedEvent += OnGamePadAButtonReleased;
            screen.InputManager.BGamePadButtonReleasedEvent += OnGamePadBButtonReleased;

            registered = true;
        }

        public override void UnregisterCallbacks() {
            if (!registered) {
                return;
            }

            // Deregister input callbacks
            screen.InputManager.MouseUpdateEvent -= OnMouseUpdateEvent;
            screen.InputManager.LeftMouseButtonReleasedEvent -= OnLeftMouseButtonReleasedEvent;
            
            arrowUp.ButtonPressedEvent -= OnArrowUpButton;
            arrowDown.ButtonPressedEvent -= OnArrowDownButton;
            
            screen.InputManager.GamePadUpdateEvent -= OnGamePadUpdate;
            screen.InputManager.AGamePadButtonReleasedEvent -= OnGamePadAButtonReleased;
            screen.InputManager.BGamePadButtonReleasedEvent -= OnGamePadBButtonReleased;

            registered = false;
        }

        /// <summary>
        /// The index may briefly go out of range here. CheckListFitsWindow then clamps it.
        /// </summary>
        public void OnArrowUpButton(object sender, EventArgs args) { 
            listWindowStartIndex--;
            CheckListFitsWindow();
        }

        public void OnArrowDownButton(object sender, EventArgs args) {
            listWindowStartIndex++;
            CheckListFitsWindow();
        }

        public override void OnMouseUpdateEvent(object sender, MouseEventArgs args) {
            if (PointInListBox(args.X, args.Y)) {
                GainFocus();
            }
            else {
                LoseFocus();
            }
        }

        public override void OnLeftMouseButtonReleasedEvent(object sender, MouseEventArgs args) {
            // Nothing if disabled
            if (!enabled) return;

            // If pointer is not in a list box, nothing
            if (!PointInListBox(args.X, args.Y)) return;

            // Map mouse to index based on aligned start index, the current draw capacity (constant) and the elemHeight (also constant)
            int newIndex = (args.Y - listBoxRect.Y) / elemHeight;
            newIndex = Math.Min(newIndex, listShowCapacity - 1); // Clamp to our visible elements
            newIndex += listWindowStartIndex;

            // In case the index is out of range, show nothing
            if (newIndex < 0 || newIndex >= items.Count) {
                // Clicking an empty row below the last item clears the selection.
                newIndex = -1;
            }
           
            // If the selected item index has changed, and the callback is not null, pass it to it!
            if (newIndex != selectedItemIndex) {
                GUISounds.Play(selectionSound);
                // Handlers read SelectedItemIndex, so it must be set before the event is raised.
                selectedItemIndex = newIndex; // Update item list BEFORE calling the callback
                if (ListElementSelectedEvent != null) {
                    ListElementSelectedEvent(this, null);
                }
            }
        }

        public void OnGamePadAButtonReleased(object sender, GamePadEventArgs args) {
            // Nothing if not focused or if disabled
            if (!focused || !enabled) return;

            // If this is the first time, we absorv the in game events like the hero attack (so pressing the same gamepad button doesnt attack in game)
            if (!absorvingGamePadInputs) {
                absorvingGamePadInputs = true;

                // Set the focus current selected item, or if none selected, the first on the index
                if (selectedItemIndex >= 0 && selectedItemIndex < items.Count) {
                    focusedItemIndex = selectedItemIndex;
                }
                else {
                    // Row 0 is focused even when the list is empty. Confirming it then sets a
                    // selected index of 0 that CheckListFitsWindow clears on the next Update.
                    focusedItemIndex = 0;
                }
                // We never do anything on the first time we press the button because we hadnt absorved before this first time
                return;
            }

            // We are already absorving, so A button makes the focused the selected, is any (otherwise does nothing)
            if (focusedItemIndex != selectedItemIndex && focusedItemIndex != -1) {
                GUISounds.Play(selectionSound);
                selectedItemIndex = focusedItemIndex;
                if (ListElementSelectedEvent != null) {
                    ListElementSelectedEvent(this, null);
                }
            }

            // Either way, we remove focus index and say we stop getting absolved for the next frame
            focusedItemIndex = -1;
            absorvingGamePadInputs = false;
        }

        public void OnGamePadBButtonReleased(object sender, GamePadEventArgs args) {
            // Nothing if not focused or if disabled
            if (!focused || !enabled) return;

            // If we are absorving, B button just cancels the current selection. Otherwise does nothing
            if (absorvingGamePadInputs) {
                focusedItemIndex = -1;
                absorvingGamePadInputs = false;
            }
        }

        public void OnGamePadUpdate(object sender, GamePadEventArgs args) {
            // Nothing if not focused or if disabled
            if (!focused || !enabled) return;

            // Did nothing unless absorvingGamePadInputs is true
            if (!absorvingGamePadInputs) return;

            int goUpOrDown;
            XboxControllerHelper.CheckGamePadUpAndDown(args, timePressingGamePadButtonToRepeat, out goUpOrDown, ref timePressingGamePadButton);

            // Doesnt do anything if we do not increase or decrease
            // Unlist there are items in the listbox! if not when incremented would not be possible to control the decrementing outside of the loop
            if (goUpOrDown != 0 && items.Count > 0) {
                // Operation is a ciruclar buffer. If passes the top, goes again by the start
                if (goUpOrDown == 1) {
                    // Wraps from the last item back to the first. The else branch wraps the other
                    // way, and -1 also goes to the last item.
                    focusedItemIndex = (focusedItemIndex + 1) % items.Count;
                }
                else {
                    if (focusedItemIndex <= 0) {
                        focusedItemIndex = items.Count - 1;
                    }
                    else {
                        focusedItemIndex--;
                    }
                }

                // Make sure there is a selected index to update the window start index
                if (focusedItemIndex >= 0 && focusedItemIndex < items.Count) {
                    // Move the window start index accordingly if eface the different visible items range
                    if (focusedItemIndex < listWindowStartIndex) {
                        listWindowStartIndex = focusedItemIndex;
                    }
                    else if (focusedItemIndex > listWindowStartIndex + listShowCapacity - 1) {
                        listWindowStartIndex = focusedItemIndex - (listShowCapacity - 1);
                    }
                }
            }
        }

        public bool PointInListBox(int x, int y) {
            int windowX = screen.WindowRect.X + (int)System.Math.Round(screen.WindowRect.Width * pos.X);
            int windowY = screen.WindowRect.Y + (int)System.Math.Round(screen.WindowRect.Height * pos.Y);
            // Rebuilt from pos, which matches the position stored in the rectangle. The arrow
            // strip on the right is excluded, so arrow clicks do not select a row.
            return x >= windowX && y >= windowY && x - windowX < listBoxRect.Width - 28 && y - windowY < listBoxRect.Height;
        }

        private void CheckListFitsWindow() { 
            // Make sure the listWindowStartIndex is >= 0
            if (listWindowStartIndex < 0) {
                listWindowStartIndex = 0;
            }
            // Make sure we always show same number of items if the size of the items is equal or greater of max capacity
            while (listWindowStartIndex > 0 && listWindowStartIndex + listShowCapacity > items.Count) {
                listWindowStartIndex--;
            }
            // Make sure the current selected index is not out of index range after possible list changes
            if (selectedItemIndex >= 0 && selectedItemIndex >= items.Count) {
                selectedItemIndex = -1;

                if (ListElementSelectedEvent != null) {
                    ListElementSelectedEvent(this, null);
                }
            }
        }

        private void GenerateListElemBackgroundTexture() {
            // The measured height of a sample string sets the row height, so rows follow the font
            // size.
            Vector2 fontSize = font.MeasureString("lystItem"); // To get size of one char (always the same) better than FontHeight because has margins
            elemHeight = (int)fontSize.Y;
            itemBackground = screen.ContentManager.Load<Texture2D>("Buttons/BackComboBox");
        }
    }
}
