/*
 * Bracket node whose child Root holds the grouped sub-expression. It mirrors Not:
 * ParenthesesDelete moves the contents out into the surrounding chain, NotSwitchParentheses puts a
 * Not over the same contents in its place, and Copy deep-copies the inner chain.
 */
using System;

namespace BooleanAlgebra.Operators.Gates
{
    [Serializable]
    public class Parentheses : Operator
    {
        public Parentheses()
        {
            SetVar('{');
        }


        public override void ParenthesesDelete()
        {
            GetChild().Right.LineMoveAdd(Left);
            this.Delete();
        }

        public override Operator NotSwitchParentheses()
        {
            Operator notop = new Not();
            Operator root = new Root();
            notop.SetChild(root);
            root.AddToEnd(GetChild().Right);
            Replace(notop);
            return notop;
        }

        public override Operator Copy()
        {
            Operator res = new Parentheses();
            if (GetChild() != null) res.SetChild(GetChild().Copy());
            return res;
        }

        public override void AddTag(Tag t)
        {
            base.AddTag(t);

            // Each node directly in the child chain gets its own copy of the tag.
            foreach (Operator op in GetChild().GetAll())
            {
                op.AddTag(t.Copy());
            }
        }
    }
}
