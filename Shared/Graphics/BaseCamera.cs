/*
 * Holds a camera's view and projection matrices and its position, and hands them to rendering code
 * either combined or copied into a BasicEffect. Nothing here assigns the matrices, so they stay
 * all-zero until a derived class sets them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shared.Graphics
{
    public class BaseCamera
    {
        #region Fields

        protected Matrix viewMatrix;
        protected Matrix projMatrix;
        protected Vector3 pos;

        #endregion

        #region Properties

        public Matrix ViewMatrix
        {
            get { return viewMatrix; }
        }

        public Matrix ProjMatrix
        {
            get { return projMatrix; }
        }

        public Matrix ViewProjMatrix
        {
            // The product applies the view first and then the projection, taking world space to
            // clip space in one matrix.
            get { return viewMatrix * projMatrix; }
        }

        public virtual Vector3 Pos
        {
            get { return this.pos; }
            set { this.pos = value; }
        }

        #endregion

        #region Methods

        public void SetBasicEffect(BasicEffect basicEffect)
        {
            basicEffect.Projection = this.projMatrix;
            basicEffect.View = this.viewMatrix;
        }

        #endregion
    }
}
