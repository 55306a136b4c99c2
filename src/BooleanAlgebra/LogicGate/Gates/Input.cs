/*
 * A circuit source node naming one input variable; it has an output link but no inputs.
 */
namespace BooleanAlgebra.LogicGate.Gates
{
    public class Input : CircutNode, IOutputNode
    {

        public CircutNode output { get; set; }

        public string inputVaraible { get; set; }

        public Input()
        {
            this.guid = System.Guid.NewGuid();
            this.circutType = "INPUT";
        }

    }
}
