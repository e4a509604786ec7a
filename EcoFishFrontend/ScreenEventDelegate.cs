/*
 * Callback signature for events raised by an EcoFishScreen, which passes itself as sender.
 */
using Shared.GUI2D;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Shared.Input;

namespace EcoFishFrontend
{
    public delegate void ScreenEventDelegate(EcoFishScreen sender);
}
