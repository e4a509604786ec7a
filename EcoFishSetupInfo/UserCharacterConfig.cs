using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace EcoFishSetupInfo
{
    /// <summary>
    /// User character render config
    /// </summary>
    public class UserCharacterConfig
    {
        /// <summary>
        /// Default skin name
        /// </summary>
        public const string DefaultSkin = "ID_DEFAULT";

        /// <summary>
        /// Default item name
        /// </summary>
        public const string DefaultItem = "ID_NONE";

        /// <summary>
        /// Name of the current skin the user has selected
        /// </summary>
        public string CurrentSkin { get; set; }
        
        /// <summary>
        /// Name of the item hat name the user has selected
        /// </summary>
        public string HatItem { get; set; }

        /// <summary>
        /// Name of the item face the user has selected
        /// </summary>
        public string FaceItem { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public UserCharacterConfig()
        {
            CurrentSkin = DefaultSkin;
            HatItem = DefaultItem;
            FaceItem = DefaultItem;
        }

        /// <summary>
        /// Checks that the config that was loaded was a valid config (else we'll just switch
        /// to some default safe items reference)
        /// </summary>
        /// <param name="economyInfo"></param>
        public void CheckValidConfig(UserEconomy economyInfo)
        {
            // The default skin and the "none" item are always allowed. Any other value loaded from
            // saved data is kept only if the economy reports it as purchased. economyInfo must not
            // be null.
            if (CurrentSkin != DefaultSkin  &&
                !economyInfo.IsCharacterPurchased(CurrentSkin))
            {
                CurrentSkin = DefaultSkin;
            }

            if (HatItem != DefaultItem &&
                !economyInfo.IsItemPurchased(HatItem))
            {
                HatItem = DefaultItem;
            }

            if (FaceItem != DefaultItem &&
                !economyInfo.IsItemPurchased(FaceItem))
            {
                FaceItem = DefaultItem;
            }
        }

        /// <summary>
        /// Gets the selected skin CharacterRenderDesc
        /// </summary>
        /// <param name="playerInfo"></param>
        /// <returns></returns>
        public CharacterRenderDesc GetSkin(PlayerSetupInfo playerInfo)
        {
            CharacterRenderDesc desc = null;

            //Get the selected skin
            if (playerInfo.Skins.TryGetValue(CurrentSkin, out desc))
            {
                //Already set
                return desc;
            }
            else
            {
                //Return the default character
                return playerInfo.RenderDesc;
            }
        }

        /// <summary>
        /// Gets the item shopping for the hat item (null if no shopping info)
        /// </summary>
        /// <param name="playerInfo"></param>
        /// <returns></returns>
        public ItemShoppingInfo GetHatItem(PlayerSetupInfo playerInfo)
        {
            return playerInfo.ShoppingItemsInfo.GetItemShoppingInfo(HatItem);
        }

        /// <summary>
        /// Gets the item shopping for the face item  (null if no shopping info)
        /// </summary>
        /// <param name="playerInfo"></param>
        /// <returns></returns>
        public ItemShoppingInfo GetFaceItem(PlayerSetupInfo playerInfo)
        {
            return playerInfo.ShoppingItemsInfo.GetItemShoppingInfo(FaceItem);
        }

    }
}
