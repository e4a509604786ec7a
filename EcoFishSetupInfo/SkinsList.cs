using System.Collections.Generic;

namespace EcoFishSetupInfo
{
    /// <summary>
    /// The skins of the player by name. A list of pairs, so that it can be serialized as XML
    /// where a dictionary cannot.
    /// </summary>
    public class SkinsList : List<PairStringCharRenderDesc>
    {
        /// <summary>
        /// Gets the render descriptor of the skin with the given name; false if there is none.
        /// </summary>
        public bool TryGetValue(string key, out CharacterRenderDesc value)
        {
            foreach (PairStringCharRenderDesc pair in this)
            {
                if (pair.Key == key)
                {
                    value = pair.Value;
                    return true;
                }
            }

            value = null;
            return false;
        }
    }
}
