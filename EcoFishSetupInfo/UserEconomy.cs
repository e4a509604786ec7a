/*
 * Tracks the player's credit balance and which characters and items they own, recorded by name.
 * Purchases check ownership first and then price, and only on success add the name and deduct the
 * price. Lookups turn owned names back into catalog entries from a ShoppingItemsInfo, skipping
 * names the catalog does not resolve. CheckOwnedItems prunes owned names that no longer appear in
 * a given catalog, and a one-off bonus adds a fixed credit grant guarded by a flag.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Shared.ResourceManagement;
using Shared.Input;
using Shared.GUI2D;
using Shared.Utils;
using Shared.Particles;
using Shared.Localization;

namespace EcoFishSetupInfo
{
    #region UserEconomy

    public class UserEconomy
    {
        #region Constants

        /// <summary>
        /// Credits added by PlayerLikeUsOnFacebook, only while its flag is still false.
        /// </summary>
        public const int DoubloonsGrantedForLikingUsOnFacebook = 20000;

        #endregion

        #region Properties

        public int Credits
        {
            get;
            set;
        }

        /// <summary>
        /// Stored by name and matched with ordinal, case-sensitive string equality in every lookup
        /// here.
        /// </summary>
        public List<string> CharactersPurchased
        {
            get;
            set;
        }

        public List<string> ItemsPurchased
        {
            get;
            set;
        }

        public bool LikedUsOnFacebookAlready
        {
            get;
            set;
        }

        #endregion

        #region Constructor

        public UserEconomy()
        {
            Credits = 0;
            CharactersPurchased = new List<string>();
            ItemsPurchased = new List<string>();
            LikedUsOnFacebookAlready = false;
        }

        #endregion

        #region CheckOwnedItems

        /// <summary>
        /// Removes each owned character and item name that has no entry with the same Name in
        /// shoppingInfo; matching names are kept, duplicates included. Example: ItemsPurchased [A,
        /// B] against a catalog holding only A becomes [A]. Credits are not refunded.
        /// </summary>
        public void CheckOwnedItems(ShoppingItemsInfo shoppingInfo)
        {
            // Walks backwards so RemoveAt(i) only shifts entries already visited; going forwards
            // would skip the entry after each removal.
            for(int i = CharactersPurchased.Count - 1; i >= 0; i--)
            {
                string characterName = CharactersPurchased[i];

                bool foundCharacter = false;

                // Linear scan that stops at the first match, so the cost grows with owned count
                // times catalog size.
                for(int j = 0; !foundCharacter && (j < shoppingInfo.CharactersInfo.Count); j++)
                {
                    foundCharacter = (characterName == shoppingInfo.CharactersInfo[j].Name);
                }

                if(!foundCharacter)
                {
                    CharactersPurchased.RemoveAt(i);
                }
            }

            for(int i = ItemsPurchased.Count - 1; i >= 0; i--)
            {
                string itemName = ItemsPurchased[i];

                bool foundItem = false;

                for(int j = 0; !foundItem && (j < shoppingInfo.ItemsInfo.Count); j++)
                {
                    foundItem = (itemName == shoppingInfo.ItemsInfo[j].Name);
                }

                if(!foundItem)
                {
                    ItemsPurchased.RemoveAt(i);
                }
            }
        }

        #endregion

        #region Item methods

        #region IsItemPurchased

        public bool IsItemPurchased(ItemShoppingInfo item)
        {
            return IsItemPurchased(item.Name);
        }

        //--------------------------------------------------------------
        public bool IsItemPurchased(string name)
        {
            return ItemsPurchased.Contains(name);
        }

        #endregion

        #region GetPurchasedItems

        /// <summary>
        /// Keeps the order of ItemsPurchased and drops names for which GetItemShoppingInfo returns
        /// null, so the result can be shorter than the owned list.
        /// </summary>
        public List<ItemShoppingInfo> GetPurchasedItems(ShoppingItemsInfo info)
        {
            List<ItemShoppingInfo> items = new List<ItemShoppingInfo>();

            for (int i = 0; i < ItemsPurchased.Count; i++)
            {
                string itemName = ItemsPurchased[i];
                ItemShoppingInfo itemInfo = info.GetItemShoppingInfo(itemName);

                if (itemInfo != null)
                {
                    items.Add(itemInfo);
                }
            }

            return items;
        }

        #endregion

        #region PurchaseItem

        /// <summary>
        /// Returns false and changes nothing when the item is already owned or costs more than
        /// Credits; a price equal to Credits is allowed. Example: 500 credits and a price of 300
        /// leave 200, a price of 500 leaves 0.
        /// </summary>
        public bool PurchaseItem(ItemShoppingInfo item)
        {
            // Ownership is checked before price, so an owned item reports that error even when it
            // is also unaffordable.
            if (IsItemPurchased(item))
            {
                Log.WriteErrorLine("The item " + item.Name + " has already been purchased! You shouldn't be able to purchase an item twice!");
                return false;
            }
            else if (Credits < item.Price)
            {
                Log.WriteErrorLine("The item " + item.Name + " is more expensive than the current credits (" + item.Price + "/" + Credits + ")");
                return false;
            }
            else
            {
                ItemsPurchased.Add(item.Name);
                Credits -= item.Price;
            }

            return true;
        }

        #endregion
        #endregion

        #region Character methods

        #region IsCharacterPurchased

        public bool IsCharacterPurchased(CharacterShoppingInfo item)
        {
            return IsCharacterPurchased(item.Name);
        }

        //--------------------------------------------------------------
        public bool IsCharacterPurchased(string name)
        {
            return CharactersPurchased.Contains(name);
        }

        #endregion

        #region GetPurchasedCharacters

        public List<CharacterShoppingInfo> GetPurchasedCharacters(ShoppingItemsInfo info)
        {
            List<CharacterShoppingInfo> characters = new List<CharacterShoppingInfo>();

            for (int i = 0; i < CharactersPurchased.Count; i++)
            {
                string characterName = CharactersPurchased[i];
                CharacterShoppingInfo characterInfo = info.GetCharacterShoppingInfo(characterName);

                if (characterInfo != null)
                {
                    characters.Add(characterInfo);
                }
            }

            return characters;
        }

        #endregion

        #region PurchaseCharacter

        /// <summary>
        /// Same rules and order of checks as PurchaseItem, applied to CharactersPurchased and the
        /// character's Price.
        /// </summary>
        public bool PurchaseCharacter(CharacterShoppingInfo character)
        {
            if (IsCharacterPurchased(character))
            {
                Log.WriteErrorLine("The character " + character.Name + " has already been purchased! You shouldn't be able to purchase an item twice!");
                return false;
            }
            else if (Credits < character.Price)
            {
                Log.WriteErrorLine("The character " + character.Name + " is more expensive than the current credits (" + character.Price + "/" + Credits + ")");
                return false;
            }
            else
            {
                CharactersPurchased.Add(character.Name);
                Credits -= character.Price;
            }

            return true;
        }

        #endregion
        #endregion

        #region Facebook methods

        public void PlayerLikeUsOnFacebook()
        {
            // The flag makes the grant one-time: a second call adds nothing, so Credits rise by
            // 20000 only once.
            if(!LikedUsOnFacebookAlready)
            {
                LikedUsOnFacebookAlready = true;
                Credits += DoubloonsGrantedForLikingUsOnFacebook;
            }
        }

        #endregion
    }

    #endregion
}
