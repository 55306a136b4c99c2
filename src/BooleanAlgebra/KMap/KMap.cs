/*
 * Builds a Karnaugh map from a variable list or a Boolean expression and picks a set of
 * rectangular selections over its marked cells. An expression is simplified with Solver rules and
 * split into terms; each term's Gray codes become 1-based column and row positions, stored as
 * tiles kept sorted by position. Half the variables index rows, and on odd counts the extra one
 * does too. Solve enumerates power-of-two rectangles from every tile and then prunes them in
 * several passes. SelectionsToEquation turns the final selections back into an OR of terms.
 */
using BooleanAlgebra.Operators;
using BooleanAlgebra.Operators.Gates;
using BooleanAlgebra.Parser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BooleanAlgebra.KMap
{
    [Serializable]
    public class KMap
    {
        /// <summary>
        /// Cell counts, each a power of two of the matching variable count.
        /// </summary>
        private int width = 0;
        private int height = 0;

        /// <summary>
        /// Holds only marked cells, not every cell of the grid.
        /// </summary>
        private List<KMapTile> tiles = new List<KMapTile>();

        private List<char> charSet;

        /// <summary>
        /// Number of variables on the column axis; charHeightSize is the number on the row axis.
        /// </summary>
        private int charWidthSize;
        private int charHeightSize;

        /// <summary>
        /// Even counts split evenly; odd counts give rows the extra variable, so 3 variables make 4
        /// rows by 2 columns and 5 make 8 by 4. An empty list makes a 1 by 1 map.
        /// </summary>
        public KMap(List<char> chars)
        {
            this.charSet = chars;

            if (charSet.Count % 2 == 0)
            {
                this.charWidthSize = charSet.Count / 2;
                this.charHeightSize = charSet.Count / 2;

                this.width = (int)Math.Pow(2, charWidthSize);
                this.height = (int)Math.Pow(2, charHeightSize);
            }
            else
            {
                this.charHeightSize = (int)Math.Ceiling(charSet.Count / 2.0);
                this.charWidthSize = (int)Math.Floor(charSet.Count / 2.0);

                height = (int)Math.Pow(2, charHeightSize);
                width = (int)Math.Pow(2, charWidthSize);
            }
        }

        /// <summary>
        /// Uses the same sizing as the list constructor, with the variables taken from the
        /// expression, then loads the expression's cells.
        /// </summary>
        public KMap(Root op)
        {
            this.charSet = GetCharSetFromRoot(op);

            if (charSet.Count % 2 == 0)
            {
                this.charWidthSize = charSet.Count / 2;
                this.charHeightSize = charSet.Count / 2;

                this.width = (int)Math.Pow(2, charWidthSize);
                this.height = (int)Math.Pow(2, charHeightSize);
            }
            else
            {
                this.charHeightSize = (int)Math.Ceiling(charSet.Count / 2.0);
                this.charWidthSize = (int)Math.Floor(charSet.Count / 2.0);

                height = (int)Math.Pow(2, charHeightSize);
                width = (int)Math.Pow(2, charWidthSize);
            }

            this.Load(op);
        }

        /// <summary>
        /// Collects each distinct variable letter across all lines and terms, skipping the
        /// constants '0' and '1'; the result follows the HashSet's enumeration order, not
        /// alphabetical order.
        /// </summary>
        private List<char> GetCharSetFromRoot(Root op)
        {
            HashSet<char> chars = new HashSet<char>();

            List<Operator> lines = Parser.Parser.GetLines(op);
            foreach (Operator line in lines)
            {
                List<Term> terms = Parser.Parser.GetTerms(line);
                foreach (Term term in terms)
                {
                    List<Operator> allVars = term.GetAllVariables();
                    foreach (Operator var in allVars)
                    {
                        if (var is Variable && var.GetVar() != '0' && var.GetVar() != '1')
                        {
                            chars.Add(var.GetVar());
                        }
                    }
                }
            }


            return new List<char>(chars);
        }

        /// <summary>
        /// Sets each selection's start to the left-most, then top-most, cell reachable by single
        /// steps through its own cells, beginning from the first cell ToTiles returns. The bound of
        /// 1 holds because coordinates are 1-based.
        /// </summary>
        public List<Selection> OptimizeSelections(List<Selection> selections)
        {
            foreach (Selection selection in selections)
            {
                List<KMapTile> ts = selection.ToTiles();

                int x = ts[0].GetX();
                int y = ts[0].GetY();

                //Keep going left
                while (x > 1 && ts.Any(a => a.GetX() == (x - 1) && a.GetY() == y))
                {
                    x--;
                }

                //Keep going up
                while (y > 1 && ts.Any(a => a.GetY() == (y - 1) && a.GetX() == x))
                {
                    y--;
                }

                selection.SetX(x);
                selection.SetY(y);
            }

            return selections;
        }

        public List<Selection> Solve()
        {

            List<Selection> selections = new List<Selection>();

            // From every tile, tries widths 1, 2, 4 and so on up to the map width; for each width
            // it doubles the height while the rectangle still selects, keeping every size that
            // passes. The first failing height ends that width only, and wider widths are still
            // tried.
            foreach (KMapTile tile in tiles)
            {
                for (int widthPower = 0; widthPower < width; widthPower++)
                {
                    // With width 4 the power loop reaches 8 at power 3 and breaks, so the widths
                    // tried are 1, 2 and 4.
                    int currWidth = (int)Math.Pow(2, widthPower);
                    if (currWidth > width)
                    {
                        break;
                    }

                    for (int heightPower = 0; heightPower < height; heightPower++)
                    {
                        int currHeight = (int)Math.Pow(2, heightPower);
                        if (currHeight > height)
                        {
                            break;
                        }

                        Selection candidate = new Selection(tile.GetX(), tile.GetY(), currWidth, currHeight, width, height);
                        if (candidate.IsSelecting(tiles))
                        {
                            selections.Add(candidate);
                            continue;
                        }

                        break;
                    }
                }
            }

            // Later passes drop the first qualifying candidate they meet, so this ordering decides
            // which of two equal choices survives.
            selections.Sort();

            // Remove
            List<Selection> dontCareOnly = new List<Selection>();

            // Matches each candidate's cells to stored tiles by position and drops a candidate
            // whose matched tiles are all don't-cares; All is also true when nothing matches.
            for (int i = 0; i < selections.Count; i++)
            {
                Selection selection1 = selections[i];
                List<KMapTile> candidateTiles = selection1.ToTiles();

                List<KMapTile> realTiles = new List<KMapTile>();
                foreach (KMapTile tile in tiles)
                {
                    foreach (KMapTile candidateTile in candidateTiles)
                    {
                        if (tile.GetX() == candidateTile.GetX() && tile.GetY() == candidateTile.GetY())
                        {
                            realTiles.Add(tile);
                        }
                    }

                }

                if (realTiles.All(tile => tile.IsDontCare()))
                {
                    dontCareOnly.Add(selection1);
                }
            }

            selections = selections.Except(dontCareOnly).ToList();

            // Rectify
            List<Selection> containedSelections = new List<Selection>();
            // Drops every selection that lies wholly inside another; the list is rebuilt after
            // each outer step, so a selection dropped earlier is never used as a container later.
            for (int i = 0; i < selections.Count; i++)
            {
                Selection cur = selections[i];
                for (int innI = 0; innI < selections.Count; innI++)
                {
                    Selection curInner = selections[innI];

                    if (cur != curInner && cur.Contains(curInner))
                    {
                        containedSelections.Add(curInner);
                    }
                }

                selections = selections.Except(containedSelections).ToList();
            }

            selections = selections.Except(containedSelections).ToList();

            // Rectify again
            List<Selection> redundantSelections = new List<Selection>();
            // Each step drops the first selection in which every cell is also covered by some
            // other selection, then rescans the shrunken list. Because it removes one at a time,
            // coverage is rechecked after each removal, and two overlapping selections cannot both
            // be dropped in the same step.
            for (int i = 0; i < selections.Count; i++)
            {

                foreach (Selection selection in selections)
                {
                    List<KMapTile> tilesForSelection = selection.ToTiles();

                    bool hasSingleSelection = false;
                    foreach (KMapTile tile in tilesForSelection)
                    {
                        List<Selection> ofTiles = this.GetAllSelectionsOnTile(tile, selections);
                        if (ofTiles.Count == 1)
                        {
                            hasSingleSelection = true;
                        }
                    }

                    if (!hasSingleSelection)
                    {
                        redundantSelections.Add(selection);
                        break;
                    }
                }

                selections = selections.Except(redundantSelections).ToList();
            }

            // Remove x's
            redundantSelections = new List<Selection>();
            foreach (KMapTile tile in tiles)
            {
                if (!tile.IsDontCare())
                {
                    continue;
                }

                List<Selection> selectionsOnTile = GetAllSelectionsOnTile(tile, selections);
                foreach (Selection selection in selectionsOnTile)
                {
                    if (selection.GetWidth() != 1 || selection.GetHeight() != 1)
                    {
                        continue;
                    }

                    redundantSelections.Add(selection);
                }
            }

            selections = selections.Except(redundantSelections).ToList();

            // Repeats until a pass removes nothing. Each pass drops the first selection that
            // touches a don't-care and whose ordinary stored tiles are each covered by another
            // selection. A selection whose stored tiles are all don't-cares has no ordinary tiles
            // to check, so it qualifies at once.
            do
            {
                redundantSelections = new List<Selection>();
                for (int i = 0; i < selections.Count; i++)
                {
                    Selection selection = selections[i];

                    List<KMapTile> tilesForSelection = SelectionToRealTiles(selection);

                    bool anyDontCare = tilesForSelection.FindIndex(tile => tile.IsDontCare()) != -1;

                    if (anyDontCare)
                    {
                        List<KMapTile> normalTiles = tilesForSelection.Where(tile => !tile.IsDontCare()).ToList();

                        bool allContainsSelection = true;
                        normalTiles.ForEach(normTile =>
                        {
                            bool hasSingle = false;
                            for (int x = 0; x < selections.Count; x++)
                            {
                                Selection inner = selections[x];
                                if (inner != selection)
                                {
                                    if (inner.Contains(normTile))
                                    {
                                        hasSingle = true;
                                        break;
                                    }
                                }
                            }

                            if (!hasSingle)
                            {
                                allContainsSelection = false;
                            }

                        });

                        if (allContainsSelection)
                        {
                            redundantSelections.Add(selection);
                            break;
                        }
                    }
                }

                selections = selections.Except(redundantSelections).ToList();

            } while (redundantSelections.Count > 0);

            return selections;
        }

        /// <summary>
        /// Returns the stored tile objects at the selection's cell positions, whose don't-care
        /// flags callers read; cells with no stored tile are skipped.
        /// </summary>
        private List<KMapTile> SelectionToRealTiles(Selection selection)
        {
            List<KMapTile> selectionTiles = new List<KMapTile>();

            List<KMapTile> fakeTiles = selection.ToTiles();

            fakeTiles.ForEach(fakeTile =>
            {
                tiles.ForEach(realTile =>
                {
                    if (fakeTile.GetX() == realTile.GetX() && fakeTile.GetY() == realTile.GetY())
                    {
                        selectionTiles.Add(realTile);
                    }
                });
            });

            return selectionTiles;
        }

        private bool AllOtherTilesContainsASelection(Selection select, KMapTile Xtile, List<Selection> selections)
        {
            List<KMapTile> tiles = select.ToTiles();

            bool b = true;

            Console.WriteLine(select.ToTiles().Count);

            foreach (KMapTile tile in tiles)
            {
                if (!tile.Equals(Xtile))
                {
                    Console.WriteLine(GetAllSelectionsOnTile(tile, selections).Count);
                    if (GetAllSelectionsOnTile(tile, selections).Count <= 1)
                    {
                        b = false;
                    };
                }
            }

            return b;
        }

        /// <summary>
        /// Each selection is listed at most once because the inner scan stops at the first match;
        /// Equals compares position only.
        /// </summary>
        private List<Selection> GetAllSelectionsOnTile(KMapTile tile, List<Selection> selections)
        {
            List<Selection> selects = new List<Selection>();

            foreach (Selection sel in selections)
            {
                List<KMapTile> sTiles = sel.ToTiles();

                foreach (KMapTile sTile in sTiles)
                {
                    if (tile.Equals(sTile))
                    {
                        selects.Add(sel);
                        break;
                    }
                }
            }

            return selects;
        }

        private List<Selection> GetAllSelectionsInSelection(Selection selection, List<Selection> selections)
        {
            List<Selection> selects = new List<Selection>();

            foreach (Selection sel in selections)
            {
                if (sel != selection && selection.Contains(sel))
                {
                    selects.Add(sel);
                }
            }


            return selects;
        }

        private void Add(KMapTile t)
        {
            foreach (KMapTile tile in tiles)
            {
                if (t.GetX() == tile.GetX() && t.GetY() == tile.GetY())
                {
                    return;
                }
            }

            this.tiles.Add(t);
            this.tiles.Sort();
        }

        /// <summary>
        /// A position already stored is ignored, so repeated terms add a cell once. Sorting after
        /// each insert keeps tiles in x-then-y order.
        /// </summary>
        public void Add(int x, int y)
        {
            foreach (KMapTile tile in tiles)
            {
                if (x == tile.GetX() && y == tile.GetY())
                {
                    return;
                }
            }

            this.tiles.Add(new KMapTile(x, y, charWidthSize, charHeightSize));
            this.tiles.Sort();
        }

        /// <summary>
        /// Same as the two-argument Add; a position already held keeps its earlier don't-care flag.
        /// </summary>
        public void Add(int x, int y, bool dontcare)
        {
            foreach (KMapTile tile in tiles)
            {
                if (x == tile.GetX() && y == tile.GetY())
                {
                    return;
                }
            }

            this.tiles.Add(new KMapTile(x, y, charWidthSize, charHeightSize, dontcare));
            this.tiles.Sort();

        }

        /// <summary>
        /// Simplifies a copy of the expression in two phases before reading its cells. First Rule9
        /// and De Morgan steps run until neither applies. Then the listed rules and distribution
        /// run until none applies; &amp;&amp; stops at the first rule that reports a change, and
        /// the loop starts over.
        /// </summary>
        public void Load(Operator op)
        {

            Operator test = op.Copy();
            bool exit = false;
            StepData data = null;

            while (!exit)
            {
                Solver.RemoveUnneededParentheses(test);
                // DemorganTheoremStep runs only when Rule9 reports no change, and the phase ends
                // when both report none.
                if (!Solver.Rule9(test, ref data, out _))
                    if (!Solver.DemorganTheoremStep(test, ref data, out _))
                    {
                        exit = true;
                    }
            }

            exit = false;
            while (!exit)
            {
                Solver.RemoveUnneededParentheses(test);
                if (
                    !Solver.Rule1(test, ref data, out _)
                    && !Solver.Rule2(test, ref data, out _)
                    && !Solver.Rule3(test, ref data, out _)
                    && !Solver.Rule4(test, ref data, out _)
                    && !Solver.Rule12(test, ref data, out _)
                    && !Solver.Rule7(test, ref data, out _)
                    && !Solver.Rule8(test, ref data, out _)
                    && !Solver.Distribution(test, ref data, out _)
                )
                {
                    exit = true;
                }
            }

            // When the simplified expression's right child is the constant '0', no tiles are
            // added.
            if (test.Right.GetVar() != '0')
            {
                List<Term> terms = Parser.Parser.GetTerms(test);

                foreach (Term term in terms)
                {
                    List<List<char>> grayCodes = term.ToGrayCode(charSet);
                    foreach (List<char> code in grayCodes)
                    {

                        Dictionary<char, int> dic = new Dictionary<char, int>();

                        // Lower-case letters become bit 1 and upper-case letters bit 0, keyed by
                        // the upper-case letter; other characters are ignored, and a letter
                        // appearing twice makes Dictionary.Add throw.
                        foreach (char c in code)
                        {
                            if (char.IsLower(c))
                            {
                                dic.Add(char.ToUpper(c), 1);
                            }
                            else if (char.IsUpper(c))
                            {
                                dic.Add(char.ToUpper(c), 0);
                            }

                        }

                        // The SortedDictionary orders bits alphabetically by variable, so the code
                        // [b, A] gives "01" (A is 0, B is 1).
                        var sorted = new SortedDictionary<char, int>(dic);

                        string orderedString = "";

                        foreach (KeyValuePair<char, int> kvp in sorted)
                        {
                            orderedString = orderedString + kvp.Value.ToString();
                        }

                        this.AddGrayCode(orderedString);
                    }
                }
            }
        }

        /// <summary>
        /// The first charHeightSize bits give the row and the rest give the column; each part is
        /// parsed as binary, converted from Gray code to an integer and made 1-based. With two row
        /// bits, "1011" gives row "10", which becomes 3 and then y 4, and column "11", which
        /// becomes 2 and then x 3.
        /// </summary>
        public void AddGrayCode(string n)
        {
            string XCoord = n.Substring(this.charHeightSize);
            string YCoord = n.Substring(0, this.charHeightSize);

            this.Add(GrayCode.GrayToInteger(GrayCode.StringToGray(XCoord)) + 1, GrayCode.GrayToInteger(GrayCode.StringToGray(YCoord)) + 1);
        }

        /// <summary>
        /// Returns the map's own list, so the caller's changes to it affect Solve and Add.
        /// </summary>
        public List<KMapTile> GetTiles()
        {
            return this.tiles;
        }

        public void SetTiles(List<KMapTile> tiles)
        {
            this.tiles = tiles;
        }

        public int GetWidth()
        {
            return this.width;
        }

        /// <summary>
        /// Changes only the stored size; the variable split and the existing tiles stay as they
        /// are.
        /// </summary>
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

        public List<char> GetCharSet()
        {
            return this.charSet;
        }
        public void SetCharSet(List<char> charSet)
        {
            this.charSet = charSet;
        }

        public int GetCharWidthSize()
        {
            return this.charWidthSize;
        }

        public void SetCharWidthSize(int charWidthSize)
        {
            this.charWidthSize = charWidthSize;
        }

        public int GetCharHeightSize()
        {
            return this.charHeightSize;
        }

        public void SetCharHeightSize(int charHeightSize)
        {
            this.charHeightSize = charHeightSize;
        }

        /// <summary>
        /// Builds a Root whose first child is the first selection's term, with each later term
        /// wrapped in an Or; no selections gives the constant '0'. cs refers to the caller's list,
        /// so Sort reorders charSet itself, and the later selections use that sorted order too.
        /// </summary>
        public static Operator SelectionsToEquation(List<Selection> selections, List<char> charSet)
        {
            Root r = new Root();

            if (selections.Count > 0)
            {
                for (int i = 0; i < selections.Count; i++)
                {
                    Selection selection = selections[i];

                    if (i == 0)
                    {
                        List<char> cs = charSet;
                        cs.Sort();

                        r.AddToEnd(selection.ToOperator(cs));
                    }
                    else
                    {
                        Or or = new Or();
                        or.AddToEnd(selection.ToOperator(charSet));
                        r.AddToEnd(or);
                    }
                }
            }
            else
            {
                r.AddToEnd(new Variable('0'));
            }


            return r;
        }

    }
}
