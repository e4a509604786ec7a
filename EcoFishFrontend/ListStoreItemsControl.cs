using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Shared.GUI2D;
using Shared.Input;

namespace EcoFishFrontend
{
    /// <summary>
    /// Raised when a store item is picked in a ListStoreItemsControl. It passes the control and the
    /// chosen item.
    /// </summary>
    public delegate void ListStoreItemsSelectionEvent(ListStoreItemsControl sender, StoreItem item);

    /// <summary>
    /// Scrolling list of StoreItems (the shop's items). The items are laid out one under the other
    /// in the list's own space: each is drawn translated to the list's corner and clipped to the
    /// list's rectangle, and StoreItem maps the mouse into that space with GetControlRect.
    /// Up/Down (keys, D-pad or stick) move the focus and scroll to keep it in view, the mouse wheel
    /// scrolls, and a pressed item raises ItemSelected.
    /// </summary>
    public class ListStoreItemsControl : BasicControl
    {
        #region Fields
        private const float TimePressingGamePadButtonToRepeat = 0.3f;

        private List<StoreItem> items = new List<StoreItem>();
        private string fontName;
        private Vector2 pos;
        private Vector2 size;
        private GUILocation location;
        private float itemHeight = 0.1f;

        // How far the items are scrolled up, as a proportion of the window height
        private float scrollOffset;
        private int lastScrollWheelValue;
        private bool scrollWheelValueRead;
        private float timePressingGamePadButton;
        private bool registered;

        private SpriteBatch spriteBatch;
        private RasterizerState clippingState;
        #endregion

        #region Properties
        /// <summary>
        /// Height of each item, as a proportion of the window height
        /// </summary>
        public float ItemHeight
        {
            get { return itemHeight; }
            set { itemHeight = value; LayoutItems(); }
        }

        public int NumItems
        {
            get { return items.Count; }
        }
        #endregion

        #region Events
        public event ListStoreItemsSelectionEvent ItemSelected;
        #endregion

        #region Public Interface
        /// <summary>
        /// pos and size are proportions of the window; location tells which point of the list pos is.
        /// </summary>
        public ListStoreItemsControl(Screen screen, string fontName, Vector2 pos, Vector2 size, GUILocation location)
            : base(screen)
        {
            this.fontName = fontName;
            this.pos = pos;
            this.size = size;
            this.location = location;
        }

        public override void LoadResources()
        {
            spriteBatch = new SpriteBatch(screen.GraphicsDevice);
            clippingState = new RasterizerState();
            clippingState.CullMode = CullMode.None;
            clippingState.ScissorTestEnable = true;

            foreach (StoreItem item in items)
                LoadItemResources(item);
        }

        /// <summary>
        /// Adds an item at the end of the list; its id is returned by the selected StoreItem.
        /// </summary>
        public void AddItem(string iconFilename, string name, string id, int cost, string coinIconFilename)
        {
            StoreItem item = new StoreItem(screen, this, fontName, iconFilename, name, id, cost, coinIconFilename,
                                           new Vector2(size.X, itemHeight), new Vector2(0.0f, items.Count * itemHeight), GUILocation.TopLeft);
            items.Add(item);
            item.DrawingOffset = new Vector2(0.0f, -scrollOffset);

            // Items come after the screen has loaded its resources, so they load on their own
            if (spriteBatch != null)
                LoadItemResources(item);

            item.ButtonPressedEvent += OnItemPressed;
            if (active)
                item.Activate(inputType);
        }

        public void ClearList()
        {
            foreach (StoreItem item in items)
            {
                item.ButtonPressedEvent -= OnItemPressed;
                if (active)
                    item.Deactivate();
            }
            items.Clear();
            ClampScroll();
        }

        public void SetItemEnabled(int index, bool enabled)
        {
            items[index].Enabled = enabled;
        }

        /// <summary>
        /// Orders the items from the cheapest to the dearest (the sort keeps the order of equal prices).
        /// </summary>
        public void SortItemsPerPrice()
        {
            items = items.OrderBy(item => GetPrice(item)).ToList();
            LayoutItems();
        }

        public override void Activate(InputType inputType)
        {
            Activate(inputType, true);
        }

        /// <summary>
        /// Activates the list and its items; the scroll goes back to the top only if resetScroll is set.
        /// </summary>
        public void Activate(InputType inputType, bool resetScroll)
        {
            this.active = true;
            this.inputType = inputType;
            if (resetScroll)
                scrollOffset = 0.0f;
            ClampScroll();
            // The wheel is read again from the next Update, so turns made while inactive do not scroll
            scrollWheelValueRead = false;
            timePressingGamePadButton = 0.0f;

            foreach (StoreItem item in items)
                item.Activate(inputType);

            RegisterCallbacks();
        }

        public override void Deactivate()
        {
            UnregisterCallbacks();

            foreach (StoreItem item in items)
                item.Deactivate();

            active = false;
        }

        /// <summary>
        /// Focuses the list and its first item.
        /// </summary>
        public override void GainFocus()
        {
            focused = true;
            if (items.Count > 0 && GetFocusedIndex() < 0)
                FocusItem(0);
        }

        public override void LoseFocus()
        {
            focused = false;
            foreach (StoreItem item in items)
                item.LoseFocus();
        }

        public override void Update(float elapsedInSecs)
        {
            if (!active)
                return;

            // The mouse wheel scrolls by one item a notch
            int scrollWheelValue = screen.InputManager.MouseState.ScrollWheelValue;
            if (inputType == InputType.Keyboard && scrollWheelValueRead && scrollWheelValue != lastScrollWheelValue)
            {
                scrollOffset -= itemHeight * (scrollWheelValue - lastScrollWheelValue) / 120.0f;
                ClampScroll();
            }
            lastScrollWheelValue = scrollWheelValue;
            scrollWheelValueRead = true;
        }

        public override void Render(float elapsedInSecs)
        {
            if (!visible || items.Count == 0)
                return;

            Rectangle listRect = GetControlRect();
            GraphicsDevice device = screen.GraphicsDevice;
            Rectangle oldScissor = device.ScissorRectangle;
            device.ScissorRectangle = listRect;

            // The items are drawn in the list's space: translated to its corner, clipped to it
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, clippingState, null,
                              Matrix.CreateTranslation(listRect.X, listRect.Y, 0.0f));
            foreach (StoreItem item in items)
                item.Render(elapsedInSecs);
            spriteBatch.End();

            device.ScissorRectangle = oldScissor;
        }

        /// <summary>
        /// The list's rectangle in pixels
        /// </summary>
        public Rectangle GetControlRect()
        {
            Vector2 topLeft, botRight;
            return GetControlRect(pos + hidingProportion * hidingOffset, size, location, out topLeft, out botRight);
        }

        public bool PointInControl(int x, int y)
        {
            return GetControlRect().Contains(x, y);
        }

        public override void RegisterCallbacks()
        {
            if (registered)
                return;

            screen.InputManager.KeyReleasedEvent += OnKeyReleased;
            screen.InputManager.GamePadUpdateEvent += OnGamePadUpdate;
            registered = true;
        }

        public override void UnregisterCallbacks()
        {
            if (!registered)
                return;

            screen.InputManager.KeyReleasedEvent -= OnKeyReleased;
            screen.InputManager.GamePadUpdateEvent -= OnGamePadUpdate;
            registered = false;
        }
        #endregion

        #region Private methods
        private void LoadItemResources(StoreItem item)
        {
            item.LoadResources();
            // StoreItem takes the screen's batch; it draws with the list's one
            item.SpriteBatch = spriteBatch;
        }

        private void LayoutItems()
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].Pos = new Vector2(0.0f, i * itemHeight);
                items[i].Size = new Vector2(size.X, itemHeight);
            }
            ClampScroll();
        }

        private static int GetPrice(StoreItem item)
        {
            int price;
            return int.TryParse(item.Cost, out price) ? price : int.MaxValue;
        }

        private void ClampScroll()
        {
            float maxScroll = Math.Max(0.0f, items.Count * itemHeight - size.Y);
            scrollOffset = MathHelper.Clamp(scrollOffset, 0.0f, maxScroll);

            // The items are drawn and hit scrolled up by the offset
            foreach (StoreItem item in items)
                item.DrawingOffset = new Vector2(0.0f, -scrollOffset);
        }

        private int GetFocusedIndex()
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Focus)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Moves the focus to the item and scrolls so that it is whole in view.
        /// </summary>
        private void FocusItem(int index)
        {
            foreach (StoreItem item in items)
                item.LoseFocus();
            items[index].GainFocus();

            float top = index * itemHeight;
            if (top < scrollOffset)
                scrollOffset = top;
            else if (top + itemHeight > scrollOffset + size.Y)
                scrollOffset = top + itemHeight - size.Y;
            ClampScroll();
        }

        private void MoveFocus(int step)
        {
            if (items.Count == 0)
                return;

            int index = GetFocusedIndex();
            index = (index < 0) ? 0 : MathHelper.Clamp(index + step, 0, items.Count - 1);
            FocusItem(index);
        }
        #endregion

        #region Callbacks
        public void OnItemPressed(object sender, EventArgs args)
        {
            if (ItemSelected != null)
                ItemSelected(this, (StoreItem)sender);
        }

        public void OnKeyReleased(object sender, KeyEventArgs args)
        {
            if (!active || !enabled || inputType != InputType.Keyboard)
                return;

            if (args.key == Keys.Up)
                MoveFocus(-1);
            else if (args.key == Keys.Down)
                MoveFocus(1);
            // With the mouse on, the items do not take the Enter key themselves
            else if (args.key == Keys.Enter && screen.InputManager.MouseEnabled)
            {
                int index = GetFocusedIndex();
                if (index >= 0)
                    items[index].ForcePressButton();
            }
        }

        public void OnGamePadUpdate(object sender, GamePadEventArgs args)
        {
            if (!active || !enabled || inputType != (InputType)args.playerIndex)
                return;

            int goUpOrDown;
            XboxControllerHelper.CheckGamePadUpAndDown(args, TimePressingGamePadButtonToRepeat, out goUpOrDown, ref timePressingGamePadButton);
            if (goUpOrDown != 0)
                MoveFocus(goUpOrDown);
        }
        #endregion
    }
}
