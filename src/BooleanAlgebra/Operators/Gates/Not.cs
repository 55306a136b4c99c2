/*
 * Negation node whose child is a Root-headed chain holding the negated expression, shown as '{'.
 * It can move its contents out into the surrounding chain, turn into Parentheses over the same
 * contents, and pass tags on to each node directly in its child chain.
 */
using System;

namespace BooleanAlgebra.Operators.Gates
{
    [Serializable]
    public class Not : Operator
    {
        public Not()
        {
            SetVar('{');
        }

        public override Operator Copy()
        {
            Operator res = new Not();
            // Deep copy: the child chain is copied through Root.Copy, so the new Not shares no
            // nodes with this one.
            if (GetChild() != null) res.SetChild(GetChild().Copy());
            return res;
        }

        public override void NotDelete()
        {
            // The first inner node and everything after it are cut off the child Root and spliced
            // in after this node's left neighbour, ahead of this Not, which is then unlinked.
            GetChild().Right.LineMoveAdd(Left);
            this.Delete();
        }

        public override Operator NotSwitchParentheses()
        {
            Operator parentheses = new Parentheses();
            Operator root = new Root();
            parentheses.SetChild(root);
            root.AddToEnd(GetChild().Right);
            Replace(parentheses);
            return parentheses;
        }

        public override bool NotEquals(Operator op)
        {
            return false;
        }

        public override void AddTag(Tag t)
        {
            base.AddTag(t);

            foreach (Operator op in GetChild().GetAll())
            {
                op.AddTag(t.Copy());
            }
        }
    }
}
