using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Shared.GUI2D;
using Shared.Input;

namespace EcoFishFrontend
{
    /// <summary>
    /// Raised when a store item is picked in a ListStoreItemsControl. It passes the control and the
    /// chosen item.
    /// </summary>
    public delegate void ListStoreItemsSelectionEvent(ListStoreItemsControl sender, StoreItem item);
}
