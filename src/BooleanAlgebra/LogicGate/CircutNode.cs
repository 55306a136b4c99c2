/*
 * Abstract base that holds a Guid identifier and a circuit type string.
 */
using System;

namespace BooleanAlgebra.LogicGate
{
    public abstract class CircutNode
    {
        public Guid guid { get; set; }

        public string circutType { get; set; }
    }

}
