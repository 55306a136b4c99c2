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
            Assert.Throws<NullReferenceException>(() => Parser.Parser.Parse(input));
        }

        [Fact]
        public void GetTerms_SplitsALineAtItsOrs()
        {
            var terms = Parser.Parser.GetTerms(Parser.Parser.Parse("A*B+{C+D}+(A)"));

            Assert.Equal(new[] { "AB", "{", "{" }, terms.ConvertAll(t => t.ToString()));
        }
    }
}
