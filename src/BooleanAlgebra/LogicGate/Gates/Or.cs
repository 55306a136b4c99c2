/*
 * A two-input OR node in a gate circuit, given a fresh Guid and the type "OR" when created.
 */
namespace BooleanAlgebra.LogicGate.Gates
{
    public class Or : CircutNode, IOutputNode, ITwoInputNode
    {

        public CircutNode output { get; set; }
        public CircutNode leftInput { get; set; }
        public CircutNode rightInput { get; set; }

        public Or()
        {
            this.guid = System.Guid.NewGuid();
            this.circutType = "OR";
        }
    }
}
