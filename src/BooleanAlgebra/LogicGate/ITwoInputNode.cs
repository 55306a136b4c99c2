/*
 * Gives a circuit node two settable inputs, left and right.
 */
using System.Text.Json.Serialization;

namespace BooleanAlgebra.LogicGate
{
    public interface ITwoInputNode
    {
        CircutNode leftInput { get; set; }
        CircutNode rightInput { get; set; }
    }
}
