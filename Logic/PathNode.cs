using Microsoft.Xna.Framework;

namespace Logic
{
    /// <summary>
    /// Path node at an integer grid position. Its position can be changed only within the assembly.
    /// </summary>
    public class PathNode
    {
        private Point pos;
        public Point Pos
        {
            get { return pos; }
            internal set { pos = value; }
        }

        /// <summary>
        /// Builds a new vector on each access. Changing the result does not move the node.
        /// </summary>
        public Vector2 PosAsVect
        {
            get { return new Vector2(pos.X, pos.Y); }
        }

        /// <summary>
        /// Construye un nodo de un path con posición en el punto (0,0)
        /// </summary>
        public PathNode() { }

        /// <summary>
        /// Construye un nodo de un path con la posición entregada por el usuario
        /// </summary>
        /// <param name="pt">Punto en el que estará el nodo nuevo</param>
        public PathNode(Point pt)
        {
            pos = pt;
        }
    }
}
