using BooleanAlgebra.Operators;
using BooleanAlgebra.Operators.Gates;
using System.Collections.Generic;
using System.Linq;

namespace BooleanAlgebra.TruthTable
{
    /// <summary>
    /// Evaluates an expression for every combination of its variables and writes the result as an
    /// HTML table: the variables and Output in the header, then one row per combination, with the
    /// first variable as the most significant bit, starting from all 0.
    /// </summary>
    public class TruthTable
    {
        private Operator op;

        private List<char> chars;

        public TruthTable(Operator op, List<char> chars)
        {
            this.op = op;
            this.chars = chars;
        }

        public string ToHtml()
        {
            string res = "<table><tbody><tr>";
            foreach (char c in chars)
            {
                res += "<th>" + c + "</th>";
            }
            res += "<th>Output</th></tr>";

            for (int row = 0; row < (1 << chars.Count); row++)
            {
                Dictionary<char, bool> values = new Dictionary<char, bool>();
                res += "<tr>";
                for (int i = 0; i < chars.Count; i++)
                {
                    bool value = ((row >> (chars.Count - 1 - i)) & 1) == 1;
                    values[chars[i]] = value;
                    res += "<td>" + (value ? "1" : "0") + "</td>";
                }
                res += Evaluate(op, values) ? "<td class=\"true\">T</td>" : "<td class=\"false\">F</td>";
                res += "</tr>";
            }

            return res + "</tbody></table>";
        }

        /// <summary>
        /// A line is the OR of its terms, and a term the AND of its factors.
        /// </summary>
        private static bool Evaluate(Operator line, Dictionary<char, bool> values)
        {
            List<Term> terms = Parser.Parser.GetTerms(line);
            return terms.Any(term => term.GetAllVariables().All(factor => EvaluateFactor(factor, values)));
        }

        private static bool EvaluateFactor(Operator factor, Dictionary<char, bool> values)
        {
            if (factor is Not)
                return !Evaluate(factor.GetChild(), values);
            if (factor is Parentheses)
                return Evaluate(factor.GetChild(), values);
            if (factor.GetVar() == '0')
                return false;
            if (factor.GetVar() == '1')
                return true;
            return values[factor.GetVar()];
        }
    }
}
