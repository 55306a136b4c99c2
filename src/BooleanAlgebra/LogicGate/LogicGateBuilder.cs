/*
 * Builds a gate circuit from a Boolean expression. The copied expression is split into OR-ed
 * terms, each term into AND-ed operators, and each operator into a NOT, a parenthesised
 * sub-expression or a variable input. The three BuildBranch overloads recurse into one another,
 * create a node for each gate and input, record it in nodes, and link both ways: a gate's input
 * properties point at its children, and each child that is an IOutputNode points back through
 * output. Calling Load again appends to the same nodes list and replaces output.
 */
using BooleanAlgebra.LogicGate.Gates;
using BooleanAlgebra.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using Operator = BooleanAlgebra.Operators.Gates.Operator;
using Parentheses = BooleanAlgebra.Operators.Gates.Parentheses;
using Root = BooleanAlgebra.Operators.Gates.Root;
using Term = BooleanAlgebra.Operators.Term;
using Variable = BooleanAlgebra.Operators.Gates.Variable;

namespace BooleanAlgebra.LogicGate
{
    public class LogicGateBuilder
    {

        public CircutNode output;
        public List<object> nodes = new List<object>();

        public LogicGateBuilder()
        {

        }

        public void Load(Operator root)
        {
            Operator op = root.Copy();
            Solver.RemoveUnneededParentheses(op);
            List<Term> terms = Parser.Parser.GetTerms(op);

            Output output = new Output();
            this.nodes.Add(output);
            this.output = output;
            CircutNode node = BuildBranch(terms);
            output.input = node;

            // Only the top node is linked back to the Output; Output itself has no output link.
            IOutputNode outps = node as IOutputNode;
            if (outps != null)
            {
                outps.output = output;
            }
        }

        /// <summary>
        /// Chains terms into a right-leaning OR tree, so A, B, C gives Or(A, Or(B, C)); a single
        /// term yields its AND branch with no OR node, and an empty list throws at terms[0].
        /// </summary>
        private CircutNode BuildBranch(List<Term> terms)
        {
            if (terms.Count > 1)
            {
                Or or = new Or();
                this.nodes.Add(or);

                CircutNode left = BuildBranch(terms[0].GetAllVariables());
                CircutNode right = BuildBranch(terms.Skip(1).ToList());

                or.leftInput = left;
                or.rightInput = right;

                IOutputNode outpsLeft = left as IOutputNode;
                IOutputNode outpsRight = right as IOutputNode;

                if (outpsLeft != null)
                {
                    outpsLeft.output = or;
                }

                if (outpsRight != null)
                {
                    outpsRight.output = or;
                }

                return or;
            }
            else
            {
                return BuildBranch(terms[0].GetAllVariables());
            }
        }

        /// <summary>
        /// Chains a term's operators the same way with AND, so a, b, c gives And(a, And(b, c)); one
        /// operator is returned without an AND node.
        /// </summary>
        private CircutNode BuildBranch(List<Operator> opTerm)
        {
            if (opTerm.Count > 1)
            {
                And and = new And();
                this.nodes.Add(and);

                Operator left = opTerm[0];
                List<Operator> right = opTerm.Skip(1).ToList();

                CircutNode leftNode = BuildBranch(left);
                and.leftInput = leftNode;

                IOutputNode outps = leftNode as IOutputNode;
                if (outps != null)
                {
                    outps.output = and;
                }

                CircutNode rightNode = BuildBranch(right);
                and.rightInput = rightNode;

                IOutputNode outps2 = rightNode as IOutputNode;
                if (outps2 != null)
                {
                    outps2.output = and;
                }

                return and;
            }
            else
            {
                return BuildBranch(opTerm[0]);
            }
        }

        private CircutNode BuildBranch(Operator op)
        {

            // The NOT's child is split into terms again, so it may hold a whole sum of terms.
            if (op is Operators.Gates.Not)
            {
                Not not = new Not();
                this.nodes.Add(not);

                CircutNode node = this.BuildBranch(Parser.Parser.GetTerms(op.GetChild()));
                not.input = node;

                IOutputNode outps = node as IOutputNode;
                if (outps != null)
                {
                    outps.output = not;
                }

                return not;
            }
            if (op is Parentheses)
            {
                return BuildBranch(Parser.Parser.GetTerms(op.GetChild()));
            }
            if (op is Variable)
            {

                // Each occurrence of a variable gets its own Input node, so a variable used twice
                // yields two inputs.
                Input input = new Input();
                this.nodes.Add(input);

                string var = op.GetVar().ToString();

                input.inputVaraible = var;

                return input;
            }

            throw new Exception("Unknown Type: " + op.GetType().Name);
        }
    }
}
