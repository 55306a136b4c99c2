/*
 * OR gate node shown as '+'; InverseGate puts a new And in its chain position, and Copy returns a
 * fresh, unlinked Or.
 */
using System;

namespace BooleanAlgebra.Operators.Gates
{
    [Serializable]
    public class Or : Operator
    {
        public Or()
        {
            SetVar('+');
        }

        public override void InverseGate()
        {
            Replace(new And());
        }

        public override Operator Copy()
        {
            return new Or();
        }
    }
}
