/*
 * A one-input NOT node in a gate circuit, given a fresh Guid and the type "NOT".
 */
namespace BooleanAlgebra.LogicGate.Gates
{
    public class Not : CircutNode, IOutputNode, IOneInputNode
    {


        public CircutNode output { get; set; }
        public CircutNode input { get; set; }

        public Not()
        {
            this.guid = System.Guid.NewGuid();
            this.circutType = "NOT";
        }
    }
}
