using System.Collections.Generic;
using System.Reflection;
using EcoFishFrontend;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Shared.GUI2D;
using Shared.Input;
using Xunit;

namespace EcoFish.Tests
{
    /// <summary>
    /// The menu: the shop's item list.
    /// </summary>
    public class FrontendTests : System.IDisposable
    {
        private static readonly Rectangle Window = new Rectangle(0, 0, 1280, 720);
        private readonly float oldVolume = GUISounds.Volume;

        // These lists run with no game, so no audio device: an earlier game's click sound must
        // stay silent.
        public FrontendTests()
        {
            GUISounds.Volume = 0;
        }

        public void Dispose()
        {
            GUISounds.Volume = oldVolume;
        }

        private static ListStoreItemsControl CreateShopList(InputManager inputManager)
        {
            Screen screen = new Screen(null, null, null, inputManager, Window, "Shop Items Screen");
            ListStoreItemsControl list = new ListStoreItemsControl(screen, "Fonts/FrontendMediumFont",
                new Vector2(0.5f, 0.5f), new Vector2(0.7f, 0.63f), GUILocation.Center);
            list.ItemHeight = 0.15f;
            return list;
        }

        /// <summary>
        /// The shop lists its entries cheapest first; Enter buys the focused one, an owned
        /// (disabled) entry cannot be picked.
        /// </summary>
        [Fact]
        public void ShopListIsSortedByPriceAndOwnedItemsCannotBePicked()
        {
            InputManager inputManager = new InputManager(Window);
            inputManager.MouseEnabled = true;
            ListStoreItemsControl list = CreateShopList(inputManager);
            list.AddItem("Icons/Hat", "Hat", "hat", 300, EcoFishScreen.CoinIconFilename);
            list.SetItemEnabled(list.NumItems - 1, false);
            list.AddItem("Icons/Fish", "Fish", "fish", 100, EcoFishScreen.CoinIconFilename);
            list.AddItem("Icons/Face", "Face", "face", 200, EcoFishScreen.CoinIconFilename);
            list.SortItemsPerPrice();

            List<string> picked = new List<string>();
            list.ItemSelected += (sender, item) => picked.Add(item.Id);
            list.Activate(InputType.Keyboard);
            list.GainFocus();

            list.OnKeyReleased(null, new KeyEventArgs(Keys.Enter));
            list.OnKeyReleased(null, new KeyEventArgs(Keys.Down));
            list.OnKeyReleased(null, new KeyEventArgs(Keys.Enter));
            list.OnKeyReleased(null, new KeyEventArgs(Keys.Down));
            list.OnKeyReleased(null, new KeyEventArgs(Keys.Enter));

            Assert.Equal(new[] { "fish", "face" }, picked);
        }

        /// <summary>
        /// A click lands on the item drawn under the mouse once the list has scrolled: the items
        /// live in the list's own space.
        /// </summary>
        [Fact]
        public void ShopListClickPicksTheItemUnderTheMouseAfterScrolling()
        {
            InputManager inputManager = new InputManager(Window);
            inputManager.MouseEnabled = true;
            ListStoreItemsControl list = CreateShopList(inputManager);
            for (int i = 0; i < 6; i++)
                list.AddItem("Icons/Item", "Item" + i, "item" + i, 100 * (i + 1), EcoFishScreen.CoinIconFilename);

            List<string> picked = new List<string>();
            list.ItemSelected += (sender, item) => picked.Add(item.Id);
            list.Activate(InputType.Keyboard);
            list.GainFocus();
            // Down to the last item scrolls it into view at the bottom of the list
            for (int i = 0; i < 5; i++)
                list.OnKeyReleased(null, new KeyEventArgs(Keys.Down));

            // A click just above the list's bottom edge is on the last item
            Rectangle listRect = list.GetControlRect();
            OnMouseEvent released = (OnMouseEvent)typeof(InputManager)
                .GetField("LeftMouseButtonReleasedEvent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(inputManager);
            released(inputManager, new MouseEventArgs(listRect.Center.X, listRect.Bottom - 5, false));

            Assert.Equal(new[] { "item5" }, picked);
        }
    }
}
