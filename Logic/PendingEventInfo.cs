using Microsoft.Xna.Framework;
using EcoFishSetupInfo;

namespace Logic
{
    /// <summary>
    /// An event response queued during Update; its assets are fetched through getResponseAssets
    /// only when it is applied on the next AsyncUpdate.
    /// </summary>
    public class PendingEventInfo
    {
        public CharacterEventResponseDesc response;
        public GetFreeResponseAssetsDelegate getResponseAssets;
        public Matrix transform;

        public PendingEventInfo(CharacterEventResponseDesc response, GetFreeResponseAssetsDelegate getResponseAssets, Matrix transform)
        {
            this.response = response;
            this.getResponseAssets = getResponseAssets;
            this.transform = transform;
        }
    }
}
