using BooleanAlgebra.KMap;
using System.Collections.Generic;

namespace Boolean_Algebra.Components
{
    /// <summary>
    /// What SolveKmap hands back to the page script: the groups, the expression as LaTeX, the
    /// truth table markup and the gate nodes.
    /// </summary>
    public class KMapResult
    {
        public List<Rectangle> kmapSolution { get; set; }

        public string algebraLatex { get; set; }

        public string truthTableHtml { get; set; }

        public List<object> gateNodes { get; set; }
    }
}
