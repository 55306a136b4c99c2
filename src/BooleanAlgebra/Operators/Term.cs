/*
 * Represents a product term within a chain: the run of nodes between two Or gates, or a chain end,
 * around a given operator. Term finds the run's ends from that operator, lists its factors, and
 * rewrites it in place by deleting, replacing, wrapping it in a Not, sorting its factors by
 * swapping nodes, and tagging them. ToGrayCode expands the term over a letter set, producing every
 * combination of the letters the term lacks.
 */
using BooleanAlgebra.Operators.Gates;
using BooleanAlgebra.Parser;
using System;
using System.Collections.Generic;

namespace BooleanAlgebra.Operators
{
    [Serializable]
    public class Term
    {
        /// <summary>
        /// Any node of the term; every walk starts here, so it has to stay linked inside the term.
        /// </summary>
        private Operator op;

        public Term(Operator op)
        {
            this.op = op;
        }

        /// <summary>
        /// Returns the first factor that Solver.OperatorCompare matches with contain, or null if
        /// none does.
        /// </summary>
        public Operator Contains(Operator contain)
        {
            foreach (Operator o in this.GetAllVariables())
            {
                if (Solver.OperatorCompare(o, contain))
                {
                    return o;
                }
            }
            return null;
        }

        /// <summary>
        /// Delets this term in the expression
        /// </summary>
        public void Delete()
        {
            // Each Delete also runs the And/Or cleanup, which removes the gates the deleted
            // factors leave behind.
            foreach (Operator op in GetAllVariables())
            {
                op.Delete();
            }
        }

        /// <summary>
        /// Gets all Variables in this Term
        /// </summary>
        /// <returns>Returns a list of all operatores</returns>
        public List<Operator> GetAllVariables()
        {
            // Only Variable, Parentheses and Not nodes are kept; And gates are skipped, and the
            // walk stops at the next Or or the chain end.
            Operator current = GetLeftest();
            List<Operator> result = new();

            while (current != null && current is not Or)
            {
                if (current is Variable or Parentheses or Gates.Not)
                {
                    result.Add(current);
                }
                current = current.Right;
            }

            return result;
        }

        private List<Operator> GetAllOperators()
        {
            Operator current = GetLeftest();
            List<Operator> result = new();

            while (current != null && current is not Or)
            {
                result.Add(current);
                current = current.Right;
            }

            return result;
        }

        /// <summary>
        /// Copy this term
        /// </summary>
        /// <returns>Returns a copy of the term</returns>
        public Operator Copy()
        {
            // Returns a new Root followed by copies of every node of the term, And gates included.
            Operator res = new Root();
            List<Operator> operators = GetAllOperators();
            foreach (Operator op in operators)
            {
                if (res != null)
                    res.AddToEnd(op.Copy());
                else
                    res = op.Copy();
            }
            return res;
        }

        /// <summary>
        /// Gets the leftest operator in the term
        /// </summary>
        /// <returns>Returns the operator</returns>
        public Operator GetLeftest()
        {
            Operator current = op;



            // Walks left over factors and And gates until an Or or a Root stops it, then returns
            // the node to the right of the stop. E.g. in Root,A,+,B,*,C, starting at C stops on
            // '+' and returns B.
            while (current.Left != null && (current is Variable or And or Gates.Not || current is Parentheses && current.Right is not Root))
            {
                current = current.Left;
            }

            return current.Right;
        }

        /// <summary>
        /// Gets the rightest operator in the term
        /// </summary>
        /// <returns>Returns the operator</returns>
        public Operator GetRightest()
        {
            Operator current = op;


            // Moves right while the next node is a factor or an And, so it ends on the term's last
            // node before an Or or the chain end.
            while (current.Right != null && (current.Right is Variable or And or Gates.Not or Parentheses) && current.Right is not Root)
            {
                current = current.Right;
            }

            return current;
        }

        /// <summary>
        /// Replaces this term with the giving operator
        /// </summary>
        /// <param name="replaceVar"></param>
        public void Replace(Operator replaceVar)
        {
            // Links replaceVar between the nodes just outside the term; the term's own nodes keep
            // their links, and at a chain end replaceVar's link on that side is left as it was.
            Operator leftest = GetLeftest();
            Operator rightest = GetRightest();

            if (leftest.Left != null)
            {
                leftest.Left.Right = replaceVar;
                replaceVar.Left = leftest.Left;
            }

            if (rightest.Right != null)
            {
                rightest.Right.Left = replaceVar;
                replaceVar.Right = rightest.Right;
            }
        }

        /// <summary>
        /// Replaces the line with the giving operator
        /// </summary>
        /// <param name="replaceVar"></param>
        public void ReplaceLine(Operator replaceVar)
        {
            Operator leftest = GetLeftest();
            List<Operator> ops = GetAllVariables();

            // Splices replaceVar's chain in right after the term's first factor, and then every
            // old factor is deleted; the And gates left between them fall to the cleanup that
            // Delete runs.
            leftest.AddLine(replaceVar);

            foreach (Operator op in ops)
            {
                op.Delete();
            }
        }
        /// <summary>
        /// Cheks if terms are the same
        /// </summary>
        /// <param name="term"></param>
        /// <returns>if the terms are equal</returns>
        public bool Equals(Term term)
        {
            // Factors are compared position by position, so terms with the same factors in another
            // order count as unequal unless both were sorted first.
            List<Operator> ops1 = GetAllVariables();
            List<Operator> ops2 = term.GetAllVariables();

            bool res = true;

            if (ops1.Count != ops2.Count)
            {
                return false;
            }

            for (int i = 0; i < ops1.Count; i++)
            {
                Operator o1 = ops1[i];
                Operator o2 = ops2[i];

                // Bracketed and negated operators compare equal on the char alone, so their
                // contents are checked separately below. A pair that differs keeps res false.
                if (o1.GetVar() != o2.GetVar())
                {
                    res = false;
                    break;
                }

                if (o1 is Parentheses && o2 is Parentheses) res = res && o1.ParenthesesEquals(o2);

                if (o1 is Not && o2 is Not) res = res && o1.NotEquals(o2);

            }

            return res;
        }

        /// <summary>
        /// Wraps this term in a not
        /// </summary>
        /// <returns>Returns the new not</returns>
        public Operator Not()
        {
            // The Not's contents come from a copy of the term minus the copy's Root, and
            // ReplaceLine then puts the Not where the term was.
            Operator copy = this.Copy();
            Operator not = new Not();
            Operator root = new Root();
            not.SetChild(root);
            root.AddToEnd(copy.Right);
            ReplaceLine(not);

            return not;
        }

        /// <summary>
        /// Used for sorting
        /// </summary>
        /// <param name="data"></param>
        /// <param name="m"></param>
        /// <param name="n"></param>
        public void Exchange(List<Operator> data, int m, int n)
        {
            // Swaps the list entries and the nodes' chain positions together, so the list keeps
            // matching the chain order while Sort runs.
            Operator x = data[m];
            data[m] = data[n];
            data[n] = x;

            data[n].Swap(data[m]);
        }
        /// <summary>
        /// Quicksort algo
        /// </summary>
        /// <param name="data"></param>
        /// <param name="l"></param>
        /// <param name="r"></param>
        public void Sort(List<Operator> data, int l, int r)
        {
            // Hoare-style quicksort by the GetRealVar order; each exchange also moves the two
            // nodes in the chain, so the And gates stay where they are.
            int i = l, j = r;
            Operator key = data[(l + r) / 2];

            do
            {
                while (data[i].CompareTo(key) < 0)
                {
                    i++;
                }
                while (key.CompareTo(data[j]) < 0)
                {
                    j--;
                }

                if (i <= j)
                {
                    Exchange(data, i, j);
                    i++;
                    j--;
                }
            } while (i <= j);

            if (l < j) Sort(data, l, j);
            if (i < r) Sort(data, i, r);
        }

        public void Sort()
        {
            // E.g. factors C,A,B end up in the chain as A,B,C with the gates unchanged.
            List<Operator> ops = GetAllVariables();
            Sort(ops, 0, ops.Count - 1);
        }

        /// <summary>
        /// Get the list of a graycodeset of the giving char set
        /// </summary>
        /// <param name="charSet"></param>
        /// <returns></returns>
        public List<List<char>> ToGrayCode(List<char> charSet)
        {
            // Builds a template with one slot per letter of charSet: a plain factor gives the
            // lowercase letter, a negated factor the letter as given, and a letter missing from
            // the term gives '1'. Then it makes 2^k copies for k missing letters and fills each
            // missing slot with both cases across the copies.
            List<char> termSet = new();
            int neededSpace = 0;

            for (int i = 0; i < charSet.Count; i++)
            {
                char current = charSet[i];
                bool skip = false;
                foreach (Operator op in GetAllVariables())
                {
                    if (op is Variable)
                    {
                        if (op.GetVar() == current)
                        {
                            // Since termSet has exactly i entries here, Insert at i appends.
                            termSet.Insert(i, char.ToLower(current));
                            skip = true;
                            break;
                        }
                    }
                    else if (op is Not && op.GetChild().Right.GetVar() == current)
                    {
                        termSet.Insert(i, current);
                        skip = true;
                        break;
                    }
                }

                if (!skip)
                {
                    termSet.Insert(i, '1');
                    neededSpace++;
                }
            }

            List<List<char>> graySet = new();

            // One row per combination of the k missing letters, e.g. 4 rows for 2 missing letters.
            for (int i = 0; i < Math.Pow(2, neededSpace); i++)
            {
                List<char> list = new();

                list.AddRange(termSet);

                graySet.Add(list);
            }

            int count = 0;
            for (int i = 0; i < termSet.Count; i++)
            {
                char chr = termSet[i];
                if (chr == '1')
                {
                    int iter = 0;
                    bool b = true;
                    foreach (List<char> list in graySet)
                    {
                        iter++;
                        // The count-th missing letter flips case every 2^count rows. E.g. with
                        // term A over [A,B], B is the first missing letter: row 1 flips to 'B' and
                        // row 2 back to 'b', giving [a,B] and [a,b].
                        if (iter % Math.Pow(2, count) == 0)
                            b = !b;
                        if (b)
                            list[i] = char.ToLower(charSet[i]);
                        else
                            list[i] = char.ToUpper(charSet[i]);
                    }
                    count++;
                }
            }

            return graySet;
        }

        public override string ToString()
        {
            // Concatenates the factors' characters; Not and Parentheses add only '{' and not their
            // contents.
            String s = "";
            foreach (Operator opp in GetAllVariables())
            {
                s += opp.GetVar().ToString();
            }
            return s;
        }

        /// <summary>
        /// Adds a copy of the tag to every variable of this term
        /// </summary>
        /// <param name="tag"></param>
        public void SetAllTags(Tag tag)
        {
            // Each factor gets its own copy of the tag, and Not or Parentheses factors pass copies
            // on to their contents.
            foreach (Operator op in GetAllVariables())
            {
                op.AddTag(tag.Copy());
            }
        }

        /// <summary>
        /// Operator does not override Equals, so the filter matches factors by reference.
        /// </summary>
        public List<Operator> GetAllVariablesWithFilter(List<Operator> filter)
        {
            List<Operator> result = new();

            foreach (Operator op in GetAllVariables())
            {
                if (!filter.Contains(op)) result.Add(op);
            }

            return result;
        }

        public List<Operator> GetAllVariablesWithFilter(Operator filter)
        {
            List<Operator> result = new();

            foreach (Operator op in GetAllVariables())
            {
                if (filter != op) result.Add(op);
            }

            return result;
        }
    }
}
