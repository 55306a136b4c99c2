using System.Collections.Generic;

namespace Boolean_Algebra.Components
{
    /// <summary>
    /// The K-map the page script sends to SolveKmap: its variables and the filled cells, 1-based.
    /// </summary>
    public class KMapConfig
    {
        public List<char> charSet { get; set; }

        public List<Tile> tiles { get; set; }

        public class Tile
        {
            public int x { get; set; }

            public int y { get; set; }

            public bool dontcare { get; set; }
        }
    }
}
