using BooleanAlgebra.Operators;
using BooleanAlgebra.Operators.Gates;
using System;
using System.Collections.Generic;
 
namespace BooleanAlgebra.Parser
{
    /// <summary>
    /// Takes in a boolean function and outputs the root operator of a tree which represents the function.
    /// </summary>
    public class Parser
    {                   
        /// <summary>
        /// Parses a boolean function and returns the root operator to a tree.
        /// </summary>
        public static Operator Parse(string str)
        {
            return Parse(str.ToCharArray());
        }       
                
        /// <summary>
        /// Parses a boolean function and returns the root operator to a tree.
        /// </summary>
        public static Operator Parse(char[] charArray)
        {            
            Operator operation = null;
            // The Root node heads the chain. The first operand is attached to it, and every later
            // element is appended to the end of that operand's chain.
            Operator root = new Operators.Gates.Root();

            //Loops through every character of the input string
            for (int i = 0; i < charArray.Length; i++)
            {
                char c = charArray[i];

                //If it's a parenthesis, finds the end of the parentheses, and parses the contents 
                if (c == '(') 
                {
                    Operator paran = new Parentheses(); 
                    // The search starts after the '(' so selectCapsulation counts nesting from
                    // one. Without a matching ')' it throws a FormatException.
                    char[] str = selectCapsulation(CopyOfRange(charArray, (i + 1), charArray.Length), '(', ')');
                    paran.SetChild(Parse(str));
                    // Str is one longer than the bracket contents because of CopyOfRange's extra
                    // slot, so i lands on the closing ')' and the loop's i++ steps past it. For
                    // "(a)b", str is ['a','\0'] with length 2, so i goes from 0 to 2 (the ')'),
                    // and the next read is 'b'.
                    i = i + str.Length;          
                    
                    if (operation == null)
                    {
                        operation = paran;
                        root.AddToEnd(operation);
                    }
                    else
                    {
                        operation.AddToEnd(paran);
                    }
                }                

                else if (c == '{') //if it's a negation, finds the end and parses the contents
                {
                    Operator not = new Not();
                    char[] str = selectCapsulation(CopyOfRange(charArray, (i + 1), charArray.Length), '{', '}');
                    not.SetChild(Parse(str));
                    // Same skip as for parentheses: i ends on the closing '}'.
                    i = i + str.Length;

                    if (operation == null)
                    {
                        operation = not;
                        root.AddToEnd(operation);
                    }
                    else
                    {
                        operation.AddToEnd(not);
                    }
                }

                else if (c == '+') //if it's an OR gate
                {
                    // An operator that comes before any operand is dropped.
                    if (operation != null) 
                    {                        
                        operation.AddToEnd(new Or());
                    }                                       
                }

                else if (c == '*') //it's an AND gate
                {
                    if (operation != null)
                    {                        
                        operation.AddToEnd(new And());
                    }
                }

                else //if it's a letter, creates a variable and sets it to the AND/OR/Root/PAREN
                {
                    // Any other character, such as spaces or the '\0' padding, is skipped.
                    if (Char.IsLetter(c) || c == '0' || c == '1')
                    {
                        if (operation == null)
                        {
                            operation = new Variable(c);
                            root.AddToEnd(operation);
                        }
                        else
                        {
                            operation.AddToEnd(new Variable(c));
                        }
                    }                    
                }
            }

            return root;
        }        
                
        //Copies the characters from the start up to (not including) the end, into an array one longer than the range.
        private static char[] CopyOfRange(char[] src, int start, int end)
        {
            int len = end - start;
            // The extra last slot stays '\0'. Parse ignores it because it is not a letter, '0' or
            // '1'.
            char[] dest = new char[len + 1];
            for (int i = 0; i < len; i++)
            {
                dest[i] = src[start + i];                
            }
            return dest;
        }

        //Takes in a char array, starts at the first instance of the start (non inclusive) and ends at the previous instance of the end char (non inclusive)
        private static char[] selectCapsulation(char[] charArray, char start, char end)
        {
            // Count starts at one because the opening character was already consumed by the
            // caller. Nested openers raise it and closers lower it, so "a(b)c)" returns the part
            // before the final ')'.
            int count = 1;

            for (int i = 0; i < charArray.Length; i++)
            {
                char c = charArray[i];

                if (count == 0)
                {
                    // The returned array holds the characters before the closing one, plus the
                    // trailing '\0' slot from CopyOfRange.
                    return CopyOfRange(charArray, 0, i);
                }
                if (c == start)
                {
                    count = count + 1;
                }
                else if (c == end)
                {
                    count = count - 1;
                }

                if (count == 0)
                {
                    return CopyOfRange(charArray, 0, i);
                }
            }

            // The closing character never balanced the opening one.
            throw new FormatException("Missing '" + end + "'");
        }    
                        
        /// <summary>
        /// Returns a string version of the boolean function.
        /// </summary>     
        public static string FormatBoolean(Operator op)
        {
            // Formatting starts from the left end, so any node of a chain gives the whole level.
            op = op.LeftEnd();
            string expr = "";
                        
            do
            {                
                if (op is Parentheses)
                {

                    expr = expr + "(";
                    expr = expr + FormatBoolean(op.GetChild()); 
                    expr = expr + ")";                    
                }                

                else if (op is Not)
                {
                    expr = expr + "{";
                    expr = expr + FormatBoolean(op.GetChild());
                    expr = expr + "}";
                }

                else if(op is Root)
                {
                    // A block character marks a Root whose right neighbour does not link back to
                    // it.
                    if(op.Right != null && op.Right.Left != op)
                    {
                        expr = expr + (char)9608;
                    }
                }
                else
                {
                    expr = expr + op.GetVar().ToString();
                }

                // A "!" is written wherever the right neighbour's Left link does not point back to
                // this node.
                if (op.Right != null && op.Right.Left != op)
                {
                    expr = expr + "!";
                }
                
                op = op.Right;

            } while (op != null);

            return expr;                                    
        }     
        
        /// <summary>
        /// Returns a list of the terms of a boolean equation
        /// </summary>     
        public static List<Term> GetTerms(Operator root)
        {
            root = root.LeftEnd();
            List<Term> lst = new List<Term>();

            do
            {
                // A term begins at each node whose left neighbour is an Or or the Root. Every node
                // up to the next Or belongs to it.
                if ((root.Left is Or) || (root.Left is Root))
                {
                    Term toAdd = new Term(root);
                    lst.Add(toAdd);
                }

                root = root.Right;

            } while (root != null);

            return lst;
        }

        /// <summary>
        /// Returns a list of the start operators of every line of a boolean equation, including nested ones
        /// </summary>     
        public static List<Operator> GetLines(Operator op)
        {           
            List<Operator> lst = new List<Operator>();
            // The first entry is the leftmost node of this level. Nested levels follow
            // depth-first, in the order they appear from left to right.
            op = op.LeftEnd();
            lst.Add(op);

            do
            {
                if (op is Parentheses)
                {
                    lst.AddRange(GetLines(op.GetChild()));
                }

                else if (op is Not)
                {               
                    lst.AddRange(GetLines(op.GetChild()));                    
                }

                op = op.Right;

            } while (op != null);

            return lst;

        }

    }

}
