/*
 * Head node of a chain, both at the top level and inside Not and Parentheses. Delete leaves it in
 * place, RootDelete unlinks it, and the other members measure, list, copy and navigate the nodes
 * that follow it.
 */
using System;
using System.Collections.Generic;

namespace BooleanAlgebra.Operators.Gates
{
    [Serializable]
    public class Root : Operator
    {
        /// <summary>
        /// Keeps the head in place when Delete is called on it; RootDelete is the way to unlink a
        /// Root.
        /// </summary>
        public override void Delete()
        {
            return;
        }

        public override void RootDelete()
        {
            if (this.Left != null)
                this.Left.Right = this.Right;

            if (this.Right != null)
                this.Right.Left = this.Left;
        }

        public override int GetSize()
        {
            int size = 0;
            // Counts the nodes after the Root, gates included, e.g. Root,A,*,B gives 3.
            for (Operator current = this; current.Right != null; current = current.Right)
            {
                size++;
            }
            return size;
        }

        /// <summary>
        /// Largest GetSize found in this chain or in any chain nested under its Not and Parentheses
        /// nodes; GetSize is 0 for non-Root nodes, so only the Roots contribute.
        /// </summary>
        public override int GetMaxSize()
        {
            int size = 0;
            Operator current = this;
            while (current.Right != null)
            {
                if (current.GetSize() > size)
                {
                    size = current.GetSize();
                }

                current = current.Right;

                if (current.GetChild() != null && current.GetChild().GetMaxSize() > size)
                    size = current.GetChild().GetMaxSize();
            }
            return size;
        }

        public override List<Operator> GetAll()
        {
            Operator op = this.Right;
            List<Operator> res = new List<Operator>();

            while (op != null)
            {
                res.Add(op);
                op = op.Right;
            }
            return res;
        }

        /// <summary>
        /// Deep copy of the nodes after the Root; the new Root keeps this Root's Parent, but that
        /// parent's child is not changed.
        /// </summary>
        public override Operator Copy()
        {
            Operator res = new Root();
            res.Parent = this.Parent;
            Operator op = this.Right;
            while (op != null)
            {
                res.AddToEnd(op.Copy());
                op = op.Right;
            }

            return res;
        }

        /// <summary>
        /// Follows a path built by GetPath: each number is a count of Right moves, and between
        /// numbers the walk enters the current node's child Root. E.g. "2 0" moves two right,
        /// enters that node's child and stops on its Root.
        /// </summary>
        public Operator PathToOperator(String path)
        {
            Operator cur = this;
            int[] intPath = Array.ConvertAll(path.Split(' '), s => int.Parse(s));

            for (int i = 0; i < intPath.Length; i++)
            {

                for (int j = intPath[i]; j > 0; j--)
                {
                    cur = cur.Right;
                }

                if (i != intPath.Length - 1) cur = cur.GetChild();
            }
            return cur;
        }
    }
}
