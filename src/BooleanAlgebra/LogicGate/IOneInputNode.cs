/*
 * Gives a circuit node one settable input node.
 */
using System.Text.Json.Serialization;

namespace BooleanAlgebra.LogicGate
{
    interface IOneInputNode
    {
        CircutNode input {get;set;}
    }
}
