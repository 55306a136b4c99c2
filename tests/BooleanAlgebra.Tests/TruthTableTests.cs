/*
 * Checks TruthTable.ToHtml: the exact markup for one expression, and the output column for
 * constants, negations and brackets.
 */
using System.Collections.Generic;
using Xunit;

namespace BooleanAlgebra.Tests
{
    public class TruthTableTests
    {
        private static string Table(string expression, params char[] vars)
        {
            return new TruthTable.TruthTable(Parser.Parser.Parse(expression), new List<char>(vars)).ToHtml();
        }

        [Fact]
        public void ToHtml_OneRowPerCombinationFirstVariableMostSignificant()
        {
            // A is the most significant bit, so rows run 00, 01, 10, 11, and A*{B} is true only in
            // the third row.
            Assert.Equal("<table><tbody><tr><th>A</th><th>B</th><th>Output</th></tr>"
                + "<tr><td>0</td><td>0</td><td class=\"false\">F</td></tr>"
                + "<tr><td>0</td><td>1</td><td class=\"false\">F</td></tr>"
                + "<tr><td>1</td><td>0</td><td class=\"true\">T</td></tr>"
                + "<tr><td>1</td><td>1</td><td class=\"false\">F</td></tr></tbody></table>",
                Table("A*{B}", 'A', 'B'));
        }

        /// <summary>
        /// Each expected string lists the outputs for rows 00 to 11, with A as the first digit.
        /// </summary>
        [Theory]
        [InlineData("A*0", "FFFF")]
        [InlineData("A+1", "TTTT")]
        [InlineData("{A+B}", "TFFF")]
        [InlineData("{A*B}", "TTTF")]
        [InlineData("(A+B)*{A}", "FTFF")]
        public void ToHtml_EvaluatesConstantsNegationsAndBrackets(string expression, string outputs)
        {
            string table = Table(expression, 'A', 'B');
            string actual = "";
            // Splitting on <tr> gives one piece per row. The header piece has no T or F cell, so
            // the outputs come out in row order.
            foreach (string row in table.Split("<tr>"))
            {
                if (row.Contains("class=\"true\"")) actual += "T";
                if (row.Contains("class=\"false\"")) actual += "F";
            }

            Assert.Equal(outputs, actual);
        }
    }
}
