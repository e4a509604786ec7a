using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Shared.ResourceManagement;
using Shared.GameStateMachine;
using Shared.GUI2D;

namespace EcoFishSetupInfo
{
    /// <summary>
    /// Class for characters shopping info, derived from generic IShoppingItem
    /// </summary>
    public class CharacterShoppingInfo : IShoppingItem
    {
        /// <summary>
        /// Shopping type this item is
        /// </summary>
        public ShopItemType ShopItemType
        {
            get { return ShopItemType.Characters; }
        }
        
        private string name;
        /// <summary>
        /// Name of the shopping item
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Icon filename for the item
        /// </summary>
        public TextureFilename IconFilename { get; set; }
   
        /// <summary>
        /// Price of the item
        /// </summary>
        public int Price { get; set; }

        /// <summary>
        /// Character directory name to present the preview of the skin
        /// </summary>
        public string CharacterDirName { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public CharacterShoppingInfo()
        {
            // Every field starts non-null, so a fresh item never exposes a null name, icon or
            // directory. Price 0 makes an unset item free.
            name = "";
            IconFilename = new TextureFilename();     
            Price = 0;
            CharacterDirName = "";
        }


    }
}
