/*
 * Models a rectangular group of Karnaugh-map cells and turns it into a product term. A Selection
 * holds the group's corner and size plus the map's size, which it uses to wrap edge coordinates.
 * ToTiles expands the rectangle into cached KMapTile cells, and both Contains overloads and
 * ToOperator read that cache. ToOperator keeps only the Gray-code bits shared by every cell and
 * ANDs the matching variables. Rectangle packs the geometry and the formatted term into a flat
 * object.
 */
using System;
using System.Collections.Generic;
using BooleanAlgebra.Operators.Gates;
using BooleanAlgebra.Parser;


namespace BooleanAlgebra.KMap
{
    [Serializable]
    public class Selection: IComparable
    {
        /// <summary>
        /// Map size in cells; used to wrap coordinates past the edge and to size each tile's bit
        /// count.
        /// </summary>
        private int KMapWidth;
        private int KMapHeight;

        public int x { get; set; }

        public int y { get; set; }

        public int width { get; set; }

        public int height { get; set; }

        /// <summary>
        /// Filled on the first ToTiles call and reused afterwards; the setters below do not clear
        /// it.
        /// </summary>
        private List<KMapTile> cacheTiles = new List<KMapTile>();

        public Selection(int x, int y, int width, int height, int KMapWidth, int KMapHeight)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            this.KMapHeight = KMapHeight;
            this.KMapWidth = KMapWidth;
        }

        /// <summary>
        /// Returns true only if every cell of the rectangle, after wrapping, matches some tile in
        /// the list by its x and y. A zero width or height checks no cells and returns true.
        /// </summary>
        public bool IsSelecting(List<KMapTile> tiles)
        {
            for (int xOffset = 0; xOffset < this.width; xOffset++)
            {
                for (int yOffset = 0; yOffset < this.height; yOffset++)
                {
                    int desX = xOffset + this.x;
                    int desY = yOffset + this.y;
                    // A coordinate greater than the map size is pulled back by one map size so
                    // groups can wrap around the edge.
                    if (desX > this.KMapWidth)
                    {
                        desX -= this.KMapWidth;
                    }
                    if (desY > this.KMapHeight)
                    {
                        desY -= this.KMapHeight;
                    }
                    bool found = false;
                    foreach (KMapTile tile in tiles)
                    {
                        if (tile.Equals(desX, desY))
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Expands the rectangle column by column into tiles, using the same wrap rule as
        /// IsSelecting. Once the cache holds tiles it is returned as is.
        /// </summary>
        public List<KMapTile> ToTiles()
        {

            //Cache it

            if (this.cacheTiles.Count == 0)
            {
                for (int xOffset = 0; xOffset < this.width; xOffset++)
                {
                    for (int yOffset = 0; yOffset < this.height; yOffset++)
                    {
                        int desX = xOffset + this.x;
                        int desY = yOffset + this.y;
                        if (desX > this.KMapWidth)
                        {
                            desX -= this.KMapWidth;
                        }
                        if (desY > this.KMapHeight)
                        {
                            desY -= this.KMapHeight;
                        }
                        // The bit count is the binary length of size minus one: width 4 gives 3,
                        // "11", so 2 bits; height 2 gives 1, so 1 bit.
                        var xBits = Convert.ToString(this.KMapWidth - 1, 2).Length;
                        var yBits = Convert.ToString(this.KMapHeight - 1, 2).Length;

                        cacheTiles.Add(new KMapTile(desX, desY, xBits, yBits));
                    }
                }
            }

            return this.cacheTiles;
        }

        /// <summary>
        /// Builds the AND term for this group by comparing the Gray codes of all its tiles. Sorting
        /// charSet changes the caller's list. At least one tile is needed, and each code must be at
        /// least as long as charSet.
        /// </summary>
        public Operator ToOperator(List<char> charSet)
        {
            Operator op = null;

            charSet.Sort();

            var grayCodes = new List<string>();

            foreach (var kMapTile in ToTiles())
            {
                grayCodes.Add(kMapTile.ToGrayCode());
            }

            // Starts from the first tile's code and marks each position where any other tile
            // differs with '-'. For codes "01" and "11" the result is "-1".
            var sharedBits = grayCodes[0].ToCharArray();



            foreach (var gray in grayCodes)
            {
                var grayChar = gray.ToCharArray();
                for (int i = 0; i < grayChar.Length; i++)
                {
                    if (sharedBits[i] != grayChar[i])
                    {
                        sharedBits[i] = '-';
                    }
                }
            }


            // Position i of the shared code goes with charSet[i] after sorting. A '1' adds the
            // plain variable, a '0' adds it wrapped in a Not over a Root, and '-' adds nothing.
            // With sorted chars A, B and shared "-1", only B is added.
            for (int i = 0; i < charSet.Count; i++)
            {
                var gray = sharedBits[i];
                if (gray == '1')
                {
                    if (op == null)
                    {
                        op = new Variable(charSet[i]);
                    }
                    else
                    {
                        op.AddToEnd(new And());
                        op.AddToEnd(new Variable(charSet[i]));
                    }
                }
                else if (gray == '0')
                {
                    if (op == null)
                    {
                        var notOp = new Not();
                        var root = new Root();
                        notOp.SetChild(root);
                        root.AddToEnd(new Variable(charSet[i]));
                        op = notOp;
                    }
                    else
                    {
                        op.AddToEnd(new And());
                        var notOp = new Not();
                        var root = new Root();
                        notOp.SetChild(root);
                        root.AddToEnd(new Variable(charSet[i]));
                        op.AddToEnd(notOp);
                    }
                }
            }

            // When no bit is shared by all tiles, the group covers the whole map, so the term is
            // the constant '1'.
            if (op == null)
            {
                op = new Variable('1');
            }

            return op;
        }

        /// <summary>
        /// Matches on coordinates only, by reading X and Y from both tiles.
        /// </summary>
        public bool Contains(KMapTile tile)
        {
            List<KMapTile> tiles = this.ToTiles();
            for (int i = 0; i < tiles.Count; i++)
            {

                KMapTile thisTile = tiles[i];

                if (thisTile.GetX() == tile.GetX() && thisTile.GetY() == tile.GetY())
                {
                    return true;
                }

            }

            return false;
        }

        /// <summary>
        /// True when every tile of the other selection equals one of this selection's tiles. An
        /// empty other selection returns true.
        /// </summary>
        public bool Contains(Selection selection)
        {

            foreach (KMapTile tile in selection.ToTiles())
            {
                bool exsist = false;
                foreach (KMapTile myTiles in this.ToTiles())
                {
                    if (tile.Equals(myTiles))
                    {
                        exsist = true;
                        break;
                    }
                }

                if (!exsist)
                {
                    return false;
                }
            }



            return true;
        }

        public override string ToString()
        {
            return $"x: {this.x}, y: {this.y}, width: {this.width}, height: {this.height}";
        }

        public int GetX()
        {
            return this.x;
        }

        public void SetX(int x)
        {
            this.x = x;
        }

        public int GetY()
        {
            return this.y;
        }

        public void SetY(int y)
        {
            this.y = y;
        }

        public int GetWidth()
        {
            return this.width;
        }

        public void SetWidth(int width)
        {
            this.width = width;
        }

        public int GetHeight()
        {
            return this.height;
        }

        public void SetHeight(int height)
        {
            this.height = height;
        }

        public int GetKMapWidth()
        {
            return this.KMapWidth;
        }

        public void SetKMapWidth(int KMapWidth)
        {
            this.KMapWidth = KMapWidth;
        }

        public int GetKMapHeight()
        {
            return this.KMapHeight;
        }

        public void SetKMapHeight(int KMapHeight)
        {
            this.KMapHeight = KMapHeight;
        }

        /// <summary>
        /// Orders by area in reverse, so sorting ascending puts the largest groups first. The
        /// argument must be a Selection, or the cast throws.
        /// </summary>
        public int CompareTo(object t)
        {
            Selection tSelection = (Selection)t;
            if (tSelection.GetWidth() * tSelection.GetHeight() < this.width * this.height)
            {
                return -1;
            }
            else if (tSelection.GetWidth() * tSelection.GetHeight() > this.width * this.height)
            {
                return 1;
            }
            return 0;
        }
    }


    /// <summary>
    /// Flat copy of a selection's position and size plus its term as display text.
    /// </summary>
    public class Rectangle
    {
        public int x { get; set; }
        public int y { get; set; }
        public int w { get; set; }
        public int h  { get; set; }
        public string eq { get; set; }

        public Rectangle(Selection selection, List<char> charSet)
        {
            this.x = selection.GetX();
            this.y = selection.GetY();
            this.h = selection.GetHeight();
            this.w = selection.GetWidth();

            var formatted = Parser.Parser.FormatBoolean(selection.ToOperator(charSet));
            // Drops '*' and '{' from the formatted term and turns '}' into a combining overline
            // mark.
            this.eq = formatted.Replace("*", "").Replace("{", "").Replace("}", "̅");
        }
    }
}
