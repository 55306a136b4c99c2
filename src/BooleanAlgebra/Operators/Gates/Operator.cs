/*
 * Each node of a boolean expression is an Operator linked into a doubly linked chain through Left
 * and Right. Chains are headed by a Root, and Not or Parentheses nodes hang a further Root chain
 * off their child, whose Parent points back to them. The methods here splice single nodes and
 * whole sub-chains in and out, walk to a chain's ends, and build a path string that
 * Root.PathToOperator follows back down. Delete also prunes And/Or nodes left stranded, and
 * CompareTo orders nodes by a character key that Term.Sort uses.
 */
using BooleanAlgebra.Operators.Gates;

using System;
using System.Collections.Generic;

namespace BooleanAlgebra.Operators.Gates
{
    [Serializable]
    public class Operator : IComparable
    {
        /// <summary>
        /// Tags attached to this node; GetTags hands out this same list, not a copy.
        /// </summary>
        private List<Tag> tag = new();

        /// <summary>
        /// Display character, set by each subclass constructor, e.g. '*' for And and '+' for Or.
        /// </summary>
        private char var = ' ';

        /// <summary>
        /// Sub-expression Root, used only by Parentheses and Not; GetChild and SetChild check the
        /// type before touching it.
        /// </summary>
        private Operator child;

        public Operator Left { get; set; }

        public Operator Right { get; set; }

        public Operator Parent { get; set; }

        public virtual Operator GetChild()
        {
            if (this is Parentheses or Gates.Not)
                return child;
            return null;
        }

        /// <summary>
        /// Setting Parent on the new child lets GetPath climb back out of the nested chain; on
        /// other node types the call does nothing.
        /// </summary>
        public virtual void SetChild(Operator op)
        {
            if (this is Parentheses or Gates.Not)
            {
                child = op;
                if (op != null) op.Parent = this;

            }
        }

        /// <summary>
        /// Not and Parentheses override this to also tag the nodes inside them.
        /// </summary>
        public virtual void AddTag(Tag t)
        {
            this.tag.Add(t);
        }

        public List<Tag> GetTags()
        {
            return this.tag;
        }

        /// <summary>
        /// Puts op to the right of this node but sets neither op.Left nor op.Right; only the old
        /// right neighbour's Left is redirected to op.
        /// </summary>
        public void Add(Operator op)
        {
            if (this.Right != null) this.Right.Left = op;
            this.Right = op;
        }

        /// <summary>
        /// Splices the whole chain that starts at op in after this node, and the last node of that
        /// chain links to what used to follow this one. E.g. A-B with X-Y spliced after A gives
        /// A-X-Y-B.
        /// </summary>
        public void AddLine(Operator op)
        {
            Operator oldRight = this.Right;


            Operator rightEnd = op.RightEnd();

            this.Right = op;
            op.Left = this;
            rightEnd.Right = oldRight;

            if (oldRight != null)
                oldRight.Left = rightEnd;

        }

        /// <summary>
        /// Exchanges the chain positions of this node and op by relinking both sets of neighbours;
        /// both nodes need a left neighbour, which a Root head provides.
        /// </summary>
        public void Swap(Operator op)
        {
            Operator leftSelf = this.Left;
            Operator rightSelf = this.Right;
            Operator rightOp = op.Right;
            Operator leftOp = op.Left;

            // Neighbours take each other's place, so neither may be linked to itself.
            if (rightSelf == op)
            {
                // E.g. swapping A with B in R-A-B: rightSelf becomes A and leftOp becomes B, so
                // the links below produce R-B-A.
                rightSelf = this;
                leftOp = op;
            }
            if (rightOp == this)
            {
                rightOp = op;
                leftSelf = this;
            }

            leftSelf.Right = op;
            op.Left = leftSelf;
            op.Right = rightSelf;

            if (rightSelf != null)
                rightSelf.Left = op;

            if (rightOp != null)
                rightOp.Left = this;
            this.Right = rightOp;

            leftOp.Right = this;
            this.Left = leftOp;
        }

        private void MoveAdd(Operator op)
        {
            this.Delete();
            op.Add(this);
        }

        /// <summary>
        /// Cuts this node and everything after it off its chain, then splices that whole tail in
        /// after op.
        /// </summary>
        public void LineMoveAdd(Operator op)
        {
            // DeleteLine only clears the left neighbour's Right, so this node must have a left
            // neighbour.
            this.DeleteLine();
            this.Left = op;
            op.AddLine(this);
        }

        public virtual int GetMaxSize()
        {
            return 0;
        }

        public virtual void NotDelete()
        {
            return;
        }

        public virtual Operator NotSwitchParentheses()
        {
            return null;
        }

        public virtual List<Operator> GetAll()
        {
            return null;
        }

        public virtual void ParenthesesDelete()
        {
            return;
        }

        /// <summary>
        /// Wraps this node in a new Not: the Not takes this node's place in the chain, and the node
        /// becomes the only element of the Not's child Root.
        /// </summary>
        public void Not()
        {
            Not notOp = new Not();
            this.Replace(notOp);

            Gates.Root root = new Gates.Root();
            notOp.SetChild(root);

            // Replace leaves this node's own links untouched, so they are reset here before the
            // node joins the child chain.
            this.Left = root;
            this.Right = null;
            root.Add(this);
        }

        /// <summary>
        /// Appends op after the last node reachable by Right; op keeps its own Right, so a whole
        /// chain can be appended at once.
        /// </summary>
        public void AddToEnd(Operator op)
        {
            Operator end = this.RightEnd();
            end.Right = op;
            op.Left = end;
        }

        public Operator RightEnd()
        {
            Operator current = this;
            while (current.Right != null)
            {
                current = current.Right;
            }
            return current;
        }

        public Operator LeftEnd()
        {
            Operator current = this;
            while (current.Left != null)
            {
                current = current.Left;
            }
            return current;
        }

        /// <summary>
        /// Unlinks this node, then runs the And/Or cleanup from the head of the chain; the node
        /// keeps its old Left and Right, which is how the cleanup still finds the chain.
        /// </summary>
        public virtual void Delete()
        {
            if (this.Left != null)
                this.Left.Right = this.Right;

            if (this.Right != null)
                this.Right.Left = this.Left;

            CleanUpOperators();
        }

        public virtual Operator Copy()
        {
            return null;
        }

        public virtual void RootDelete()
        {
            return;
        }

        /// <summary>
        /// Cuts the chain just before this node; this node's own Left is left as it was.
        /// </summary>
        public void DeleteLine()
        {
            Left.Right = null;
        }

        public virtual int GetSize()
        {
            return 0;
        }

        /// <summary>
        /// Removes And/Or gates left dangling: one directly after a Root, one at the end of the
        /// chain, or two gates in a row. Of two adjacent gates an Or is kept over an And, and of
        /// two of the same kind the earlier one goes. Deletions inside the loop run the cleanup
        /// again through Delete.
        /// </summary>
        private void CleanUpOperators()
        {
            Operator current = this.LeftEnd();
            Operator lastElement = current;

            while (current.Right != null)
            {
                current = current.Right;
                // E.g. in Root,+,A the '+' directly after the Root is removed.
                if (current.Left is Root)
                {
                    if (current is Or or And) current.Delete();
                }
                if (current.Right == null)
                {
                    if (current is Or or And) current.Delete();
                }
                if (lastElement is Or or And)
                {
                    if (current is Or or And)
                    {
                        if (current is And && lastElement is And)
                        {
                            lastElement.Delete();
                        }
                        else if (current is Or && lastElement is And)
                        {
                            lastElement.Delete();
                        }
                        else if (current is And && lastElement is Or)
                        {
                            current.Delete();
                        }
                        else if (current is Or && lastElement is Or)
                        {
                            lastElement.Delete();
                        }

                        CleanUpOperators();
                    }
                }
                lastElement = current;
            }
        }

        public virtual char GetVar()
        {
            return var;
        }

        public virtual void SetVar(char var)
        {
            this.var = var;
        }

        public virtual void InverseGate()
        {
            return;
        }

        /// <summary>
        /// Gives op this node's neighbours and points them at op; this node's own links are not
        /// cleared.
        /// </summary>
        public void Replace(Operator op)
        {
            Operator leftOp = this.Left;
            Operator rightOp = this.Right;
            op.Left = leftOp;
            op.Right = rightOp;

            // A neighbour whose link back is already null is not redirected to op.
            if (leftOp != null)
                if (leftOp.Right != null)
                    leftOp.Right = op;
            if (rightOp != null)
                if (rightOp.Left != null)
                    rightOp.Left = op;
        }

        /// <summary>
        /// Builds a space-separated path, outermost level first, where each number counts the Left
        /// moves from the node to its Root. E.g. a node third after the Root inside a Not that is
        /// second after the top Root gives "2 3".
        /// </summary>
        public string GetPath()
        {
            string res = "";
            Operator current = this;
            int count = 0;
            while (current != null)
            {
                // Relies on each chain being headed by a Root, whose Parent leads out to the
                // enclosing Not or Parentheses.
                while (current is not Root)
                {
                    current = current.Left;
                    count++;
                }

                res = count + " " + res;
                count = 0;
                current = current.Parent;
            }

            return res.Trim(' ');
        }

        public virtual bool ParenthesesEquals(Operator op)
        {
            return false;
        }

        public virtual bool NotEquals(Operator op)
        {
            return false;
        }

        /// <summary>
        /// Only the node's own character; the contents of Not or Parentheses are not included.
        /// </summary>
        public override string ToString()
        {
            return Char.ToString(this.var);
        }

        /// <summary>
        /// Sort key: a Not over a single element takes that element's character, so {A} sorts
        /// beside A; other Nots give '{', Parentheses '~', Variables their own character and
        /// anything else '!'.
        /// </summary>
        private char GetRealVar()
        {
            if (this is Not)
            {
                if (GetChild().GetSize() == 1)
                {
                    return GetChild().Right.GetVar();
                }
                return '{';

            }
            if (this is Parentheses)
            {
                return '~';
            }
            if (this is Variable)
            {
                return GetVar();
            }
            return '!';
        }

        /// <summary>
        /// Compares the GetRealVar keys by character code; obj is cast to Operator.
        /// </summary>
        public int CompareTo(Object obj)
        {
            Operator other = (Operator)obj;
            return GetRealVar().CompareTo(other.GetRealVar());
        }
    }
}
