/*
 * Checks the K-map solver end to end, plus the Gray code helpers. Cells go in from a parsed
 * expression or one by one, Solve and OptimizeSelections pick the groups, and each group is
 * checked both as a rectangle and as part of the final equation.
 */
using BooleanAlgebra.KMap;
using BooleanAlgebra.Operators.Gates;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace BooleanAlgebra.Tests
{
    public class KMapTests
    {
        /// <summary>
        /// Prints each optimized group as x,y,w,h:label joined by spaces, and passes back the
        /// equation in the parser's brace format, so one assertion covers the grouping and another
        /// the answer.
        /// </summary>
        private static string Groups(KMap.KMap map, List<char> vars, out string equation)
        {
            List<Selection> selections = map.OptimizeSelections(map.Solve());
            equation = Parser.Parser.FormatBoolean(KMap.KMap.SelectionsToEquation(selections, vars));
            return string.Join(" ", selections.Select(s => new Rectangle(s, vars)).Select(r => $"{r.x},{r.y},{r.w},{r.h}:{r.eq}"));
        }

        [Fact]
        public void KMap_FromAnExpression_GroupsItsMinterms()
        {
            List<char> vars = new List<char> { 'C', 'A', 'B' };
            KMap.KMap map = new KMap.KMap(vars);
            // A*B+A*{B}+C simplifies to A+C, so the map should hold two groups, one per literal.
            map.Load(Parser.Parser.Parse("A*B+A*{B}+C"));

            Assert.Equal("1,3,2,2:A 2,1,1,4:C", Groups(map, vars, out string equation));
            Assert.Equal("A+C", equation);
        }

        [Fact]
        public void KMap_FromTiles_UsesDontCaresOnlyToGrowGroups()
        {
            List<char> vars = new List<char> { 'A', 'B', 'C', 'D' };
            KMap.KMap map = new KMap.KMap(vars);
            // The third argument marks a don't-care. The two real cells join the don't-cares
            // beside them into one 2 by 2 group, while the lone don't-care at 4,4 forms no group
            // of its own.
            map.Add(1, 1, false);
            map.Add(2, 1, false);
            map.Add(1, 2, true);
            map.Add(2, 2, true);
            map.Add(4, 4, true);

            Assert.Equal("1,1,2,2:A\u0305C\u0305", Groups(map, vars, out string equation));
            Assert.Equal("{A}*{C}", equation);
        }

        [Fact]
        public void KMap_GroupsWrapRoundTheEdges()
        {
            List<char> vars = new List<char> { 'A', 'B', 'C', 'D' };
            KMap.KMap map = new KMap.KMap(vars);
            map.Add(1, 1);
            map.Add(4, 1);
            map.Add(1, 4);
            map.Add(4, 4);

            // The four corners are adjacent across both edges, so they form a single 2 by 2 group,
            // reported from 4,4.
            Assert.Equal("4,4,2,2:B\u0305D\u0305", Groups(map, vars, out string equation));
            Assert.Equal("{B}*{D}", equation);
        }

        [Theory]
        [InlineData("A*{A}", "", "0")]
        [InlineData("A+{A}", "1,1,1,2:1", "1")]
        public void KMap_ConstantResults(string expression, string groups, string expected)
        {
            List<char> vars = new List<char> { 'A' };
            KMap.KMap map = new KMap.KMap(vars);
            // A*{A} fills no cell, so there are no groups and the equation is 0. A+{A} fills both
            // cells, giving one group labelled 1.
            map.Load(Parser.Parser.Parse(expression));

            Assert.Equal(groups, Groups(map, vars, out string equation));
            Assert.Equal(expected, equation);
        }

        [Fact]
        public void GrayCode_RoundTripsAndPads()
        {
            Assert.Equal(new[] { 0, 1, 3, 2, 6, 7, 5, 4 }, Enumerable.Range(0, 8).Select(GrayCode.IntegerToGray));
            Assert.All(Enumerable.Range(0, 16), n => Assert.Equal(n, GrayCode.GrayToInteger(GrayCode.IntegerToGray(n))));
            // GrayToString pads to the requested width, so 3 in three digits is 011.
            Assert.Equal("011", GrayCode.GrayToString(3, 3));
            Assert.Equal(0, GrayCode.StringToGray(""));
        }
    }
}
