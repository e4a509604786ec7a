/*
 * Delegate signatures for time increments, player notifications and returning an
 * EventResponseAssets.
 */
using Microsoft.Xna.Framework;
using Shared.Graphics;

namespace Logic
{
    public delegate void TimeIncreaseDelegate(object sender, float timeInc);
    public delegate void PlayerDelegate(object sender);
    public delegate EventResponseAssets GetFreeResponseAssetsDelegate();
}
