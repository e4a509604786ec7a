/*
 * An integer width and height pair with equality, per-component arithmetic and conversions to
 * Point and Vector2. A Size can also be built from a Vector2 by taking the ceiling, rounding or
 * flooring each component.
 */
using System;
using Microsoft.Xna.Framework;

namespace Shared.GUI2D
{
    public struct Size
    {
        public static readonly Size Empty = new Size(0, 0);

        private int height;
        private int width;

        public Size(Point pt)
        {
            this.width = pt.X;
            this.height = pt.Y;
        }

        public Size(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Arithmetic works per component with no bounds checks, so results can be negative: (3, 4)
        /// - (5, 1) is (-2, 3).
        /// </summary>
        public static Size operator -(Size sz1, Size sz2)
        {
            return new Size(sz1.width - sz2.width, sz1.height - sz2.height);
        }

        public static bool operator !=(Size sz1, Size sz2)
        {
            return ((sz1.width != sz2.width) || (sz1.height != sz2.height));
        }

        public static Size operator +(Size sz1, Size sz2)
        {
            return new Size(sz1.width + sz2.width, sz1.height + sz2.height);
        }

        public static bool operator ==(Size sz1, Size sz2)
        {
            // Matches Equals by comparing both components.
            return ((sz1.width == sz2.width) && (sz1.height == sz2.height));
        }

        public static explicit operator Point(Size size)
        {
            return new Point(size.width, size.height);
        }

        public static explicit operator Vector2(Size size)
        {
            return new Vector2(size.width, size.height);
        }

        public int Height
        {
            get { return this.height; }
            set { this.height = value; }
        }

        public bool IsEmpty
        {
            // True when either side is zero, so (0, 5) counts as empty even though it is not equal
            // to Empty.
            get { return ((this.width == 0) || (this.height == 0)); }
        }

        public int Width
        {
            set { this.width = value; }
            get { return this.width; }
        }

        public static Size Add(Size sz1, Size sz2)
        {
            return new Size(sz1.width + sz2.width, sz1.height + sz2.height);
        }

        public static Size Ceiling(Vector2 value)
        {
            // Rounds up, so (1.2, 3.0) gives (2, 3).
            int width = (int)Math.Ceiling((double)value.X);
            int height = (int)Math.Ceiling((double)value.Y);
            return new Size(width, height);
        }

        public override bool Equals(object obj)
        {
            // Only a boxed Size can compare equal; null or any other type, such as Point, gives
            // false.
            if (!(obj is Size))
            {
                return false;
            }
            Size size = (Size)obj;
            return ((size.width == this.width) && (size.height == this.height));
        }

        public static Size Round(Vector2 value)
        {
            // Math.Round uses round-half-to-even, so 2.5 becomes 2 and 3.5 becomes 4.
            int width = (int)Math.Round((double)value.X);
            int height = (int)Math.Round((double)value.Y);
            return new Size(width, height);
        }

        public static Size Subtract(Size sz1, Size sz2)
        {
            return new Size(sz1.width - sz2.width, sz1.height - sz2.height);
        }

        public override string ToString()
        {
            return "(" + this.width.ToString() + ", " + this.height.ToString() + ")";
        }

        public static Size Truncate(Vector2 value)
        {
            // Math.Floor rounds down, so -1.5 becomes -2 while 1.5 becomes 1.
            int width = (int)Math.Floor((double)value.X);
            int height = (int)Math.Floor((double)value.Y);
            return new Size(width, height);
        }

        public override int GetHashCode()
        {
            // Equal sizes always get equal hashes; (2, 3) and (3, 2) both hash to 6 + 2 + 3 = 11.
            return (this.width * this.height + this.width + this.height);
        }
    }
}
