/*
 * Checks that LogicGateBuilder turns a parsed expression into a list of gate nodes linked both
 * ways, from inputs to output and back.
 */
using BooleanAlgebra.LogicGate;
using BooleanAlgebra.LogicGate.Gates;
using BooleanAlgebra.Operators.Gates;
using System.Linq;
using Xunit;

namespace BooleanAlgebra.Tests
{
    public class LogicGateTests
    {
        [Fact]
        public void Load_BuildsLinkedGatesWithOutputFirst()
        {
            LogicGateBuilder builder = new LogicGateBuilder();
            builder.Load(Parser.Parser.Parse("A*B+{C}"));

            // Nodes are listed output first, then each gate before its inputs, with the left input
            // before the right.
            Assert.Equal(new[] { "OUTPUT", "OR", "AND", "INPUT", "INPUT", "NOT", "INPUT" },
                builder.nodes.Cast<CircutNode>().Select(n => n.circutType));
            Output output = (Output)builder.nodes[0];
            BooleanAlgebra.LogicGate.Gates.Or or = (BooleanAlgebra.LogicGate.Gates.Or)output.input;
            BooleanAlgebra.LogicGate.Gates.And and = (BooleanAlgebra.LogicGate.Gates.And)or.leftInput;
            BooleanAlgebra.LogicGate.Gates.Not not = (BooleanAlgebra.LogicGate.Gates.Not)or.rightInput;
            // Each gate's output field points back to the gate it feeds, all the way down to the
            // inputs.
            Assert.Same(output, or.output);
            Assert.Same(or, and.output);
            Assert.Same(or, not.output);
            Assert.Equal("A", ((Input)and.leftInput).inputVaraible);
            Assert.Equal("B", ((Input)and.rightInput).inputVaraible);
            Assert.Equal("C", ((Input)not.input).inputVaraible);
            Assert.Same(not, ((Input)not.input).output);
        }

        [Fact]
        public void Load_NegatedGroupAndParenthesesKeepTheCallersTree()
        {
            Operator op = Parser.Parser.Parse("{A+B}*(C)");
            LogicGateBuilder builder = new LogicGateBuilder();

            builder.Load(op);

            // A negated group becomes a NOT gate over the group's own gates, while the parentheses
            // around C add no node.
            Assert.Equal(new[] { "OUTPUT", "AND", "NOT", "OR", "INPUT", "INPUT", "INPUT" },
                builder.nodes.Cast<CircutNode>().Select(n => n.circutType));
            // Load must leave the operator tree it is given unchanged.
            Assert.Equal("{A+B}*(C)", Parser.Parser.FormatBoolean(op));
        }
    }
}
