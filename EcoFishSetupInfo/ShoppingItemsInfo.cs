/*
 * Holds the store catalogue as three typed lists (credits, characters, items) with one name lookup
 * per list, and defines the wearable item entry. Each lookup scans its list in order with
 * case-sensitive equality and returns the first match or null, so a duplicate name hides the later
 * entries. An ItemShoppingInfo wraps a CharacterRenderPartDesc, so a bought item is described with
 * the same part type that characters use.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Shared.GUI2D;
using Shared.Input;
using Shared.ResourceManagement;
using Shared.Utils;
using Shared.Particles;

namespace EcoFishSetupInfo
{
    public enum ShopItemType
    {
        Credits,
        Characters,
        Costumes,
        Items
    }

    /// <summary>
    /// Implementers report the name shown in the store and a fixed category.
    /// </summary>
    public interface IShoppingItem
    {
        /// <summary>
        /// The name that will appear in the Store. Please keep it simple and small
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Can't edit this property
        /// </summary>
        ShopItemType ShopItemType { get; }
    }

    public class ShoppingItemsInfo
    {
        public List<CreditsShoppingInfo> CreditsInfo { get; set; }
        public List<CharacterShoppingInfo> CharactersInfo { get; set; }
        public List<ItemShoppingInfo> ItemsInfo { get; set; }

        /// <summary>
        /// All three lists start empty.
        /// </summary>
        public ShoppingItemsInfo()
        {
            CreditsInfo = new List<CreditsShoppingInfo>();
            CharactersInfo = new List<CharacterShoppingInfo>();
            ItemsInfo = new List<ItemShoppingInfo>();
        }

        /// <summary>
        /// Returns null when no entry matches. A null name matches an entry whose Name is null.
        /// </summary>
        public CreditsShoppingInfo GetCreditsShoppingInfo(string name)
        {
            for (int i = 0; i < CreditsInfo.Count; ++i)
            {
                if (CreditsInfo[i].Name == name)
                {
                    return CreditsInfo[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Same first-match, case-sensitive scan as the credits lookup, over CharactersInfo.
        /// </summary>
        public CharacterShoppingInfo GetCharacterShoppingInfo(string name)
        {
            for (int i = 0; i < CharactersInfo.Count; ++i)
            {
                if (CharactersInfo[i].Name == name)
                {
                    return CharactersInfo[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Same first-match, case-sensitive scan, over ItemsInfo.
        /// </summary>
        public ItemShoppingInfo GetItemShoppingInfo(string name)
        {
            for (int i = 0; i < ItemsInfo.Count; ++i)
            {
                if (ItemsInfo[i].Name == name)
                {
                    return ItemsInfo[i];
                }
            }

            return null;
        }
    }

   

    public enum ItemShoppingType
    {
        Hat,
        Face
    }

    /// <summary>
    /// Its ShopItemType is computed and always Items. With no setter, property editors show it as
    /// read-only.
    /// </summary>
    public class ItemShoppingInfo : IShoppingItem
    {
        String name;

        [Category("General")]
        [Description("Can't edit this property")]
        public ShopItemType ShopItemType
        {
            get { return ShopItemType.Items; }
        }

        [Category("General")]
        [Description("The name that will appear in the Store. Please keep it simple and small")]
        public String Name
        {
            get { return name; }
            set{ name = value; }
        }

        [Category("General")]
        [Description("The icon used in the store to represent the item")]
        public TextureFilename IconFilename
        {
            get;
            set;
        }

        [Category("General")]
        [Description("The price of this object in doubloons (in-game currency)")]
        public int Price
        {
            get;
            set;
        }

        [Category("General")]
        [Description("The type of item. There are different types so that the player can wear more than one item at a time as long as they are of different types")]
        public ItemShoppingType ItemType
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as a default part from CharacterRenderPartDesc's constructor: a root bone with a
        /// 10 by 10 billboard and a tint taken from the parent.
        /// </summary>
        [Category("Render")]
        [Description("The actual descriptor of the item as it's going to be rendered in the game")]
        public CharacterRenderPartDesc Item
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults: an empty name, a price of 0, the Hat type, and a new icon filename and part.
        /// </summary>
        public ItemShoppingInfo()
        {
            name = "";

            IconFilename = new TextureFilename();
            Price = 0;

            ItemType = ItemShoppingType.Hat;
            Item = new CharacterRenderPartDesc();
        }
    }

}
