/*
 * Holds the tunable settings for a grid of spring-connected nodes: how the grid is divided, how
 * the springs, damping and outside forces behave, and how the nodes and their connections are
 * drawn. Each property carries a DescriptionAttribute and a CategoryAttribute from
 * System.ComponentModel, which property-grid editors read to show help text and to group entries
 * under Distribution, Spring and Render. The constructor gives every property a starting value, so
 * a fresh instance can be used without any further setup.
 */
using System.Linq;
using System.ComponentModel;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

// Project includes
using Shared.Utils;
using Shared.Particles;
using Shared.Graphics;

namespace Graphics
{
	public class MatrixDesc
	{
		#region Distribution

	    [DescriptionAttribute("The name of the system")]
	    [CategoryAttribute("Distribution")]
		public string Name { get; set; }

		/// <summary>
		/// A count of divisions, not a size in world units; the default splits the grid into 10
		/// along X.
		/// </summary>
		[DescriptionAttribute("The number of divisions in the X axis")]
		[CategoryAttribute("Distribution")]
        public int NumDivisionsX { get; set; }

		/// <summary>
		/// Together with NumDivisionsX, this gives a default layout of 10 by 5 divisions.
		/// </summary>
		[DescriptionAttribute("The number of divisions in the Y axis")]
		[CategoryAttribute("Distribution")]
        public int NumDivisionsY { get; set; }

		#endregion
		#region Spring

		[DescriptionAttribute("The spring K constant used by the nodes (Hooke's law)")]
		[CategoryAttribute("Spring")]
        public float SpringK { get; set; }

		[DescriptionAttribute("The damping used by the nodes")]
		[CategoryAttribute("Spring")]
        public float Damping { get; set; }

		[DescriptionAttribute("The force multiplier to apply to the characters' forces")]
		[CategoryAttribute("Spring")]
        public float ActorForceMultiplier { get; set; }

		[DescriptionAttribute("The force multiplier to apply to the characters' force radius")]
		[CategoryAttribute("Spring")]
		public float ActorForceRadiusMultiplier { get; set; }

		[DescriptionAttribute("The force to apply to other nodes for the proportion in which the other node is distant to this")]
		[CategoryAttribute("Spring")]
		public float NodesInfluencePropForce { get; set; }

		[DescriptionAttribute("The damping extra factor to apply when the nodes are covered")]
		[CategoryAttribute("Spring")]
        public float DampingFactorWhenCovered { get; set; }

		[DescriptionAttribute("The multiplier we will apply to canvas forces")]
		[CategoryAttribute("Spring")]
        public float CanvasForcesMultiplier { get; set; }

		#endregion
		#region Render

		[DescriptionAttribute("The number of divisions to in a connection between 2 nodes")]
		[CategoryAttribute("Render")]
        public int NumLinesPerConnection { get; set; }

		[DescriptionAttribute("The base color for the nodes")]
		[CategoryAttribute("Render")]
		public Vector3 BaseColor { get; set; }

		[DescriptionAttribute("The color for the nodes when covered")]
		[CategoryAttribute("Render")]
        public Vector3 CoveredColor { get; set; }

		[DescriptionAttribute("The time to fade from the non-covered color to the covered color (in seconds)")]
		[CategoryAttribute("Render")]
        public float TimeToChangeColor { get; set; }

		#endregion

		#region Public methods

        /// <summary>
        /// Every property is assigned here; a property added to the class without a default would
        /// start at zero, or at null for Name.
        /// </summary>
        public MatrixDesc()
        {
			// Populate with default values
            Name = "";

            NumDivisionsX = 10;
            NumDivisionsY = 5;

            // A stiffness of 1 paired with a damping of 0.5 gives the starting spring behaviour.
            SpringK = 1;
            Damping = 0.5f;

            ActorForceMultiplier = 1;
            ActorForceRadiusMultiplier = 1;
            NodesInfluencePropForce = 2;
            // The description calls this an extra factor, so the default of 5 is a multiplier
            // rather than a damping value on its own.
            DampingFactorWhenCovered = 5;
            CanvasForcesMultiplier = 2;

            NumLinesPerConnection = 5;

            // Colors are stored as RGB Vector3 values with components from 0 to 1; the base color
            // is dark.
            BaseColor = new Vector3(0.05f, 0.1f, 0.15f);
            CoveredColor = new Vector3(0.15f, 0.7f, 0.4f);
            // The fade from BaseColor to CoveredColor lasts 2 seconds by default.
            TimeToChangeColor = 2;
        }

		#endregion
	}
}
