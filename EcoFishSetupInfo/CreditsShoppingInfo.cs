/*
 * Describes a shop entry that grants credits: its item type is always Credits, and a new instance
 * starts with an empty name, a new icon filename, price tier 0 and zero credits awarded.
 */
using Shared.ResourceManagement;

namespace EcoFishSetupInfo
{
  public class CreditsShoppingInfo : IShoppingItem
  {
    public CreditsShoppingInfo()
    {
      name = "";
      IconFilename = new TextureFilename();
      PriceTier = 0;
      CreditsAwarded = 0;
    }

    private string name;

    public ShopItemType ShopItemType
    {
      get { return ShopItemType.Credits; }
    }

    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    public TextureFilename IconFilename { get; set;}

    public int PriceTier { get; set; }

    public int CreditsAwarded { get; set; }
  }
}
