/*
 * A two-input AND node in a gate circuit, given a fresh Guid and the type "AND" when created.
 */
namespace BooleanAlgebra.LogicGate.Gates
{
    public class And : CircutNode, IOutputNode, ITwoInputNode
    {

        public CircutNode output { get; set; }
        public CircutNode leftInput { get; set; }
        public CircutNode rightInput { get; set; }

        public And()
        {
            this.guid = System.Guid.NewGuid();
            this.circutType = "AND";
        }

    }
}
