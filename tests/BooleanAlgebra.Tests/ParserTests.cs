/*
 * Checks the parser's round trip through FormatBoolean, its errors on unclosed groups, term
 * splitting, the linked-list edits Sort and Swap, and GetMaxSize.
 */
using BooleanAlgebra.Operators;
using BooleanAlgebra.Operators.Gates;
using System;
using Xunit;

namespace BooleanAlgebra.Tests
{
    public class ParserTests
    {
        [Theory]
        [InlineData("{A+B}*(C+{D})", "{A+B}*(C+{D})")]
        [InlineData("+A*B", "A*B")]
        [InlineData("A * B", "A*B")]
        public void Parse_ReadsTheInternalFormat(string input, string formatted)
        {
            Assert.Equal(formatted, Parser.Parser.FormatBoolean(Parser.Parser.Parse(input)));
        }

        [Theory]
        [InlineData("(A+B")]
        [InlineData("{A")]
        public void Parse_UnclosedGroupThrows(string input)
        {
            Assert.Throws<FormatException>(() => Parser.Parser.Parse(input));
        }

        [Fact]
        public void GetTerms_SplitsALineAtItsOrs()
        {
            var terms = Parser.Parser.GetTerms(Parser.Parser.Parse("A*B+{C+D}+(A)"));

            // Three terms result. A*B prints its letters, while the negated group and the bracket
            // each print as a brace.
            Assert.Equal(new[] { "AB", "{", "{" }, terms.ConvertAll(t => t.ToString()));
        }

        // The line's letters, read at most ten steps far, so a line that loops still ends.
        private static string Letters(Operator line)
        {
            string res = "";
            for (Operator op = line.Right; op != null && res.Length < 10; op = op.Right) res += op.GetVar();
            return res;
        }

        [Fact]
        public void Swap_ExchangesNeighbours()
        {
            Operator sorted = Parser.Parser.Parse("CBA");
            new Term(sorted.Right).Sort();
            Operator swapped = Parser.Parser.Parse("AB");
            swapped.RightEnd().Swap(swapped.Right);

            Assert.Equal("ABC", Letters(sorted));
            Assert.Equal("BA", Letters(swapped));
            // Going right twice and then left twice ends on the head, so Swap kept the Left and
            // Right links consistent in both directions.
            Assert.Same(swapped, swapped.Right.Right.Left.Left);
        }

        [Fact]
        public void GetMaxSize_LooksIntoEveryBracket()
        {
            // The second bracket holds seven operators, A+B+C+D, which is more than the first
            // bracket's three or the outer line.
            Assert.Equal(7, Parser.Parser.Parse("(A+B)+(A+B+C+D)").GetMaxSize());
        }
    }
}
