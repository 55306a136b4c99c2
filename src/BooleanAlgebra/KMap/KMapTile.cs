/*
 * Holds one marked Karnaugh map cell at 1-based column x and row y, with the row and column bit
 * counts needed to print its Gray code and a don't-care flag. Tiles compare by x, then by y.
 */
using System;

namespace BooleanAlgebra.KMap
{
    [Serializable]
    public class KMapTile : IComparable
    {
        private int x;
        private int y;

        private int charWidthSize;
        private int charHeightSize;

        private bool dontCare = false;

        public KMapTile(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.charWidthSize = width;
            this.charHeightSize = height;
        }

        public KMapTile(int x, int y, int width, int height, bool dontCare)
        {
            this.x = x;
            this.y = y;
            this.charWidthSize = width;
            this.charHeightSize = height;
            this.dontCare = dontCare;
        }

        public int GetX()
        {
            return this.x;
        }

        public int GetY()
        {
            return this.y;
        }

        /// <summary>
        /// Compares position only; the don't-care flag is ignored, so a don't-care tile equals an
        /// ordinary one at the same cell.
        /// </summary>
        public bool Equals(KMapTile t)
        {
            return t.GetX() == x && t.GetY() == y;
        }

        public bool Equals(int x, int y)
        {
            return x == this.x && y == this.y;
        }

        public override string ToString()
        {
            return string.Format("x:{0}, y:{1}", x, y);
        }

        public string ToGrayCode()
        {
            // This is the inverse of KMap.AddGrayCode: row 4 becomes 3, then Gray 2, then "10"
            // with two row bits, and row bits come before column bits.
            string YCoordStr = GrayCode.GrayToString(GrayCode.IntegerToGray(this.y - 1), charHeightSize);
            string XCoordStr = GrayCode.GrayToString(GrayCode.IntegerToGray(this.x - 1), charWidthSize);

            return (YCoordStr + XCoordStr);
        }

        public int CompareTo(object t)
        {
            // A non-KMapTile argument fails at this cast with an InvalidCastException.
            KMapTile tile = (KMapTile)t;

            if (tile.GetX() > x)
            {
                return -1;
            }
            else if (tile.GetX() == x)
            {
                if (tile.GetY() > y)
                {
                    return -1;
                }
                else if (tile.GetY() == y)
                {
                    return 0;
                }

                return 1;
            }

            return 1;
        }

        public bool IsDontCare()
        {
            return dontCare;
        }

        public void SetDontCare(bool dontCare)
        {
            this.dontCare = dontCare;
        }

    }
}
