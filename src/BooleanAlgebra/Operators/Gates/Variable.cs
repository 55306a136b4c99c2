/*
 * Leaf node for a single variable letter; Copy makes a fresh, unlinked Variable with the same
 * character and no tags.
 */
using System;

namespace BooleanAlgebra.Operators.Gates
{
    [Serializable]
    public class Variable : Operator
    {
        public Variable(char var)
        {
            SetVar(var);
        }

        public override Operator Copy()
        {
            return new Variable(GetVar());
        }
    }
}
