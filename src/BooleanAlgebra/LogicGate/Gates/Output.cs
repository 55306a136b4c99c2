/*
 * The final sink of a circuit: it takes one input and has no output link.
 */
namespace BooleanAlgebra.LogicGate.Gates
{
    public class Output : CircutNode, IOneInputNode
    {
        public CircutNode input { get; set; }

        public Output()
        {
            this.guid = System.Guid.NewGuid();
            this.circutType = "OUTPUT";
        }
    }
}
