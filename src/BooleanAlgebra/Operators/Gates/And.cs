/*
 * AND gate node in the operator chain, shown as '*'; InverseGate puts a new Or in its chain
 * position, and Copy returns a fresh, unlinked And.
 */
using BooleanAlgebra.Operators.Gates;
using System;

namespace BooleanAlgebra.Operators.Gates
{
    [Serializable]
    public class And : Operator
    {
        public And()
        {
            SetVar('*');
        }

        public override void InverseGate()
        {
            Replace(new Or());
        }

        public override Operator Copy()
        {
            return new And();
        }
    }
}
