/*
 * Checks Solver on single rules and on a full run recorded step by step. It also checks that the
 * truth table holds at every step, that MathJax tags link a step's header to the previous step,
 * and covers ConvertToPOS and ListCompare.
 */
using BooleanAlgebra.Operators.Gates;
using BooleanAlgebra.Parser;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace BooleanAlgebra.Tests
{
    public class SolverTests
    {
        /// <summary>
        /// Solve rewrites the parsed operator in place through ref, so result holds the final form
        /// once the steps are returned.
        /// </summary>
        private static List<StepData> Solve(string expression, out Operator result)
        {
            result = Parser.Parser.Parse(expression);
            return Solver.Solve(ref result);
        }

        [Theory]
        [InlineData("{A+B}", "{A}*{B}", "Demorgan Theorm")]
        [InlineData("{{A}}", "A", "{{A}}=A")]
        [InlineData("A+A*B", "A", "A+A*B=A")]
        [InlineData("{A}+A*B", "{A}+B", "A*B+{A}=B+{A}")]
        [InlineData("A*(B+C)", "A*B+A*C", "Distribution")]
        [InlineData("A*B+{A}*C+B*C", "A*B+{A}*C", "Consensus")]
        [InlineData("A+0", "A", "A+0=A")]
        [InlineData("A+1", "1", "A+1=1")]
        [InlineData("A*0", "0", "A*0=0")]
        [InlineData("A*1", "A", "A*1=A")]
        [InlineData("{1}", "0", "{1}=0")]
        [InlineData("{0}", "1", "{0}=1")]
        [InlineData("A*{A}", "0", "A*{A}=0")]
        [InlineData("A+{A}", "1", "A+{A}=1")]
        [InlineData("A*A", "A", "A*A=A")]
        [InlineData("A+A", "A", "A+A=A")]
        public void Solve_AppliesEachRuleAsOneStep(string expression, string expected, string rule)
        {
            List<StepData> steps = Solve(expression, out Operator result);

            // Each case takes exactly one rule: a start step, then one step printed as rule name,
            // colon, result.
            Assert.Equal(new[] { "Start: " + expression, rule + ": " + expected }, steps.Select(s => s.ToString()));
            Assert.Equal(expected, Parser.Parser.FormatBoolean(result));
        }

        [Fact]
        public void Solve_RecordsEveryStepUpToTheAnswer()
        {
            List<StepData> steps = Solve("A*B+A*{B}+C", out Operator result);

            // Traced: factoring A out gives A*(B+{B}), the complement law turns that bracket into
            // 1, and A*1 reduces to A.
            Assert.Equal(new[]
            {
                "Start: A*B+A*{B}+C",
                "A*B+A*C=A*(B+C): A*(B+{B})+C",
                "A+{A}=1: A*1+C",
                "A*1=A: A+C",
            }, steps.Select(s => s.ToString()));
            Assert.Equal("A+C", Parser.Parser.FormatBoolean(result));
            // The last step's MathJax wraps the changed A in a \class whose name is a hex-and-dash
            // id followed by a suffix.
            Assert.Matches(@"^\\class\{[-0-9a-f]+3Right\}\{A\}\+C$", steps.Last().ToMathjax());
            Assert.Equal("<span>Apply the Identity Law: </span>", steps.Last().FormatHeader().Substring(0, 37));
        }

        [Theory]
        [InlineData("{(A+B)*{C}}+A*{B+C}")]
        [InlineData("(A+B)*(A+C)")]
        [InlineData("A*B*C+A*B*{C}+A*{B}*C")]
        [InlineData("{A*{B}+C}*(B+{D})+0*A")]
        public void Solve_KeepsTheTruthTableAtEveryStep(string expression)
        {
            // Variables are the distinct letters in order of first appearance. The table built
            // from the start expression is the reference.
            List<char> vars = expression.Where(char.IsLetter).Distinct().ToList();
            string table = new TruthTable.TruthTable(Parser.Parser.Parse(expression), vars).ToHtml();

            List<StepData> steps = Solve(expression, out Operator result);

            // Requiring more than two steps makes the check span several rewrites.
            Assert.True(steps.Count > 2);
            // Identical markup at every step means no rewrite changed the output for any
            // combination of inputs.
            Assert.All(steps, step => Assert.Equal(table, new TruthTable.TruthTable(step.Op, vars).ToHtml()));
        }

        [Fact]
        public void Solve_TagsThePreviousStepWithTheHeaderTokens()
        {
            List<StepData> steps = Solve("A*B+A*{B}+C", out _);

            // Pointing at a header token of a step highlights the matching parts of the step before.
            StepData complement = steps[2];
            // Each class of the complement step has a matching _event hook in that step's header.
            foreach (string cls in complement.GetClasses())
            {
                Assert.Contains("\\class{" + cls + "_event}", complement.FormatHeader());
            }
            // The first class tags B in the previous step, the part the rule acts on.
            Assert.Contains("\\class{" + complement.GetClasses()[0] + "}{B}", steps[1].ToMathjax());
        }

        [Fact]
        public void ConvertToPOS_NegatesTwiceIntoAProductOfSums()
        {
            Operator op = Parser.Parser.Parse("A*B+A*C");

            // Negating twice turns the sum of products into a product of sums, here A*(B+C).
            List<StepData> steps = Solver.ConvertToPOS(ref op);

            Assert.Equal("Not the equation: {A*B+A*C}", steps.First().ToString());
            Assert.Contains(steps, s => s.ToString() == "Not the equation to cancel the first not: {{A}+{B}*{C}}");
            Assert.Equal("A*(B+C)", Parser.Parser.FormatBoolean(op));
        }

        [Fact]
        public void ListCompare_TellsTheKMapAnswerFromAnother()
        {
            Operator solved = Parser.Parser.Parse("A*B+{A}*C+B*C");
            List<StepData> steps = Solver.Solve(ref solved);

            // ListCompare matches the solved form against the expected K-map answer and rejects a
            // form that differs by one letter.
            Assert.True(Solver.ListCompare(Parser.Parser.Parse("A*B+{A}*C").GetAll(), steps.Last().Op.GetAll()));
            Assert.False(Solver.ListCompare(Parser.Parser.Parse("A*B+{A}*D").GetAll(), steps.Last().Op.GetAll()));
        }
    }
}
