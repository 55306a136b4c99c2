/*
 * Gives a circuit node one settable output node it feeds.
 */
using System.Text.Json.Serialization;

namespace BooleanAlgebra.LogicGate {
    public interface IOutputNode {
        CircutNode output {get;set;}
    }
}
