using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.ComponentModel;
using Shared.ResourceManagement;

namespace EcoFishSetupInfo
{
    /// <summary>
    /// Converter To and From strcutres from this namespace
    /// </summary>
    public class LevelBackgroundDescConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Checks to see if the destination type is this object
        /// </summary>
        /// <param name="context"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Lets a property grid expand background descriptors and their elements. Other types
            // go to the base converter.
            if (destinationType == typeof(LevelBackgroundDesc) ||
                destinationType == typeof(LevelBackgroundElementDesc))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }
    }
}
