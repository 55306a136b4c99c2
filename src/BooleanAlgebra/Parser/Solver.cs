/*
 * Simplifies a Boolean expression tree by repeated rewrites and records each rewrite as a
 * StepData. Solve runs two loops until no rule fires: one cancels double Nots and applies De
 * Morgan's law, the other tries identity, complement, absorption, factoring, distribution and
 * consensus rules in a fixed priority, restarting after any success. Each attempt works on a fresh
 * copy, so earlier steps keep their snapshots, and rules tag matching nodes of the old and new
 * trees with one shared UUID, found by path. Operands are compared through sorted canonical
 * strings. ConvertToPOS negates the expression, solves it, negates again and pushes that Not
 * inward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BooleanAlgebra.Operators;
using BooleanAlgebra.Operators.Gates;

namespace BooleanAlgebra.Parser
{
    
    /// <summary>
    /// Holds only static members. Each rewrite rule shares one contract: it takes the tree to edit,
    /// the previous step and an out step, and it stops after its first change so that the caller
    /// can record one step per rewrite. Outside test runs it returns true only after changing the
    /// tree.
    /// </summary>
    public class Solver
    {
        /// <summary>
        /// Returns every recorded step, the first labelled Start, and through ref leaves op
        /// pointing at the final simplified copy. The caller's own tree is edited by the first
        /// parentheses pass and then becomes the Start snapshot, which the first successful rule
        /// also tags, so it does not keep its original form.
        /// </summary>
        public static List<StepData> Solve(ref Operator op)
        {   
            // Parentheses are flattened before the Start step is recorded, so the Start snapshot
            // already has the shape the rules walk.
            RemoveUnneededParentheses(op);
            List<StepData> steps = new List<StepData>();
            // The Start step holds op itself, not a copy; the first rule that fires places its
            // tags on this tree through prevStep.Op.
            steps.Add(new StepData("Start",op));

            bool done = false;
            while (!done)
            {
                // A new copy each round keeps the previous step's tree unchanged: rules mutate
                // only op and find the matching node in prevStep.Op by the same path. Without it
                // every StepData would share one tree and all snapshots would show the final
                // state. When nothing fires the copy is still made, so op leaves the loop as an
                // unchanged copy of the last step's tree.
                op = op.Copy();
                StepData step;
                // prevStep is never null here because steps always holds at least the Start entry,
                // so every rule that fires also produces a StepData.
                StepData prevStep = steps[steps.Count-1];
                
                // Phase one repeats until neither Rule9 nor De Morgan fires; since Rule9 is
                // checked first each round, a {{X}} pair is cancelled before any De Morgan
                // expansion at the same spot.
                if(Rule9(op, ref prevStep, out step))
                {
                    // A successful rule can leave a parenthesised group that is a whole summand or
                    // holds a single term; flattening it before recording keeps both the stored
                    // snapshot and the next rule's term scan flat.
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }

                // De Morgan rewrites one Not per round; the continue restarts at Rule9, so any
                // double Not it exposes is cancelled first in the next round.
                if (DemorganTheoremStep(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }
                // Reached only when a full round changed nothing.
                done = true;
            }

            // Phase two tries the rules in the order written, and after any success the loop
            // restarts at Rule12, so a later rule runs only when every earlier one finds nothing.
            // Factor is therefore attempted before Distribution, and Consensus only once all other
            // rules are exhausted.
            done = false;
            while (!done)
            {
                op = op.Copy();
                StepData step;
                StepData prevStep = steps[steps.Count-1];

                // Negated constants such as {1} and {0} are resolved first, so the constant rules
                // below see plain 0 and 1.
                if (Rule12(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }
                
                // Rule 1
                if (Rule1(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }
                
                // Rule 2
                if(Rule2(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }

                // Rule 3
                if(Rule3(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }
                
                // Rule 4
                if(Rule4(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }

                // Rule 6
                if(Rule6(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }

                // Rule 7
                if(Rule7(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }

                // Rule 8
                if(Rule8(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }

                // Rule 5
                if(Rule5(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }

                // Rule 10
                if(Rule10(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }
                
                // Rule 11
                if(Rule11(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }            

                // Factor
                if(Factor(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }

                // Distribution
                if(Distribution(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }
                
                // Rule 11.1
                if(Rule11_NoFactor(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }

                // Consensus
                if(Consensus(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }
                
                // Phase two stops when a whole pass over all its rules leaves the tree unchanged.
                done = true;
            }
            
            // steps[0] is Start; every later entry's Op is the tree after that rewrite, and op is
            // a copy of the last one.
            return steps;
        }

        /// <summary>
        /// Negates the expression, simplifies the negation with Solve, then negates the result and
        /// pushes that outer Not inward with double-Not cancellation, constant negation and De
        /// Morgan. Returns the combined steps, and op ends as the final tree. Unlike Solve, the
        /// caller's tree is copied first and is neither wrapped nor stored as a snapshot.
        /// </summary>
        public static List<StepData> ConvertToPOS(ref Operator op)
        {
            List<StepData> steps = new List<StepData>();
            

            op = op.Copy();
            // Add 1st Not
            Root newRootOp_1st = new Root();
            Not notOp_1st = new Not();
            newRootOp_1st.AddToEnd(notOp_1st);
            notOp_1st.SetChild(op);
        
            op = newRootOp_1st;
            // This step opens the list and keeps newRootOp_1st itself, while Solve below works on
            // a copy.
            steps.Add(new StepData("Not the equation", op));
            
            
            op = op.Copy();
            // Solve replaces op through ref with its final simplified copy.
            List<StepData> children = Solve(ref op);
            // Solve's own Start entry is dropped because it would repeat the negated expression
            // just recorded.
            children.RemoveAt(0);
            steps.AddRange(children);
            
            // Add 2nd Not
            op = op.Copy();
            // Second negation: the simplified complement is wrapped again, so by double negation
            // its value equals the original expression.
            Root newRootOp_2nd = new Root();
            Not notOp_2nd = new Not();
            newRootOp_2nd.AddToEnd(notOp_2nd);
            notOp_2nd.SetChild(op);
        
            op = newRootOp_2nd;
            // Recorded before any rewrite, so the rules in the loop below have a previous step to
            // tag.
            steps.Add(new StepData("Not the equation to cancel the first not", op));
            
            // Cancel the 2 consecutive Nots.
            bool done = false;
            // Unlike Solve, one loop mixes double-Not cancellation, constant negation and De
            // Morgan; Rule9 and Rule12 take priority, so {{X}}, {1} and {0} are resolved before
            // the next Not is expanded.
            while (!done)
            {
                op = op.Copy();
                StepData step = null;
                StepData prevStep = steps[steps.Count-1];
                
                if(Rule9(op,ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }
                
                if (Rule12(op,ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }
                
                
                if (DemorganTheoremStep(op, ref prevStep, out step))
                {
                    RemoveUnneededParentheses(op);
                    steps.Add(step);
                    continue;
                }

                done = true;
            }
            
            // The final entry's Op is the last rewritten tree; op ends as a copy of it.
            return steps;
        }
        
        /// <summary>
        /// Rewrites the first Not whose body holds more than one operator. Each term of the body is
        /// wrapped by Term.Not, every factor inside gets Not() and every And is inverted; then the
        /// Or gates between terms are inverted and the outer Not is switched to parentheses. Under
        /// De Morgan's law this corresponds to {A*B+C} = ({A}+{B})*{C}. Returns true after
        /// rewriting one Not and false when none qualifies.
        /// </summary>
        public static bool DemorganTheoremStep(Operator op, ref StepData prevStep, out StepData step)
        {
            step = null;
            // At most one candidate is collected per line, the first qualifying Not in that line's
            // operator list, and only the first collected one is rewritten per call.
            List<Operator> notEmptyNots = new List<Operator>();
            foreach (Operator line in Parser.GetLines(op))
            {
                foreach (Operator o in line.GetAll())
                {
                    // A Not over a single variable has one operator in its body and is left alone;
                    // {A*B} has three (A, And, B) and qualifies.
                    if (o is Not && o.GetChild().GetAll().Count > 1)
                    {
                        notEmptyNots.Add(o);
                        break; 
                    }
                }
            }

            if (notEmptyNots.Count > 0)
            {
                // One UUID ties the Not in the previous snapshot to the rewritten terms in the new
                // tree, so the two can be matched.
                string UUID = Guid.NewGuid().ToString();

                Operator o1 = notEmptyNots[0];
                // With no previous step the rewrite still happens, but step stays null and nothing
                // is tagged.
                if (prevStep != null)
                {
                    step = new StepData("Demorgan Theorm", op);
                    step.UUID = UUID;
                    // The lookup by path works because op is a structural copy of prevStep.Op made
                    // before any edit this round; o1.GetPath() is read here, before the rewrite
                    // below moves o1's contents.
                    Operator nOp = (prevStep.Op as Root).PathToOperator(o1.GetPath());
                    nOp.AddTag(new Tag(UUID));
                }
                // Terms are taken from the body before any gate is inverted, so the split still
                // follows the original Or boundaries.
                List<Term> terms = Parser.GetTerms(o1.GetChild()); 
                List<Operator> nTerms = new List<Operator>();
                foreach (Term t in terms)
                {
                    // Each returned operator has the term's factors under its child, which the
                    // next loop rewrites.
                    nTerms.Add(t.Not());
                }

                foreach (Operator operator1 in nTerms)
                {
                    foreach (Operator variable in operator1.GetChild().GetAll())
                    {
                        // Every factor, whether a variable, a Not or a parenthesised group, gets
                        // Not() in place, while the And gates between factors are inverted.
                        if (variable is Variable || variable is Not || variable is Parentheses)
                        {
                            variable.Not();    
                        }
                        else if (variable is And)
                        {
                            variable.InverseGate();
                        }
                    }

                    if (prevStep != null)
                    {
                        operator1.AddTag(new Tag(UUID));    
                    }
                    // The wrapper becomes parentheses, so each negated term stays grouped as one
                    // factor once the Ors between terms turn into Ands.
                    operator1.NotSwitchParentheses();
                }

                // Only the Ors still in the body's own operator list, the separators between
                // terms, are inverted here, turning the sum into a product.
                foreach (Operator operator1 in o1.GetChild().GetAll())
                {
                    if (operator1 is Or)
                    {
                        operator1.InverseGate();
                    }
                }
                // Finally the outer Not itself becomes parentheses, so its rewritten body survives
                // as one grouped factor.
                o1.NotSwitchParentheses();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Deletes one redundant pair of parentheses per pass and recurses until none qualifies. A
        /// group is redundant when it stands alone as a whole summand, bounded on the left by
        /// nothing, the Root or an Or and on the right by nothing or an Or, or when its body is a
        /// single term, as in X*(A*B). After a deletion the collected term lists are stale, so the
        /// scan stops and restarts from freshly read lines.
        /// </summary>
        public static void RemoveUnneededParentheses(Operator op)
        {
            List<Operator> lines = Parser.GetLines(op);
            List<Term> terms = new List<Term>();
            foreach (Operator line in lines)
            {
                terms.AddRange(Parser.GetTerms(line));
            }

            bool didSomething = false;
            foreach (Term t in terms)
            {
                foreach (Operator variable in t.GetAllVariables())
                {
                    if (variable is Parentheses)
                    {
                        // Right side clear: the group ends the line or is followed by an Or.
                        if (variable.Right == null || variable.Right is Or)
                        {
                            // Left side clear: nothing, the Root or an Or precedes it, so (B+C) in
                            // A*B+(B+C) can dissolve into the surrounding sum.
                            if (variable.Left == null || variable.Left is Root || variable.Left is Or)
                            {
                                variable.ParenthesesDelete();
                                didSomething = true;
                                break;
                            }
                        }
                    }

                    // Reached only when the first test did not delete. A group whose body splits
                    // into exactly one term adds no grouping, so A*(B*C) becomes A*B*C; the null
                    // check skips an empty group.
                    if (variable is Parentheses && variable.GetChild() != null && Parser.GetTerms(variable.GetChild()).Count == 1)
                    {
                        variable.ParenthesesDelete();
                        didSomething = true;
                    }
                    
                    if (didSomething)
                    {
                        break;
                    }
                }
                if (didSomething)
                {
                    break;
                }
            }
            
            //If did something, then run it again (until nothing to do)
            if (didSomething)
            {
                // Runs again on the changed tree; it terminates because every recursive call
                // follows the deletion of one Parentheses node, so the recursion depth equals the
                // number of groups removed.
                RemoveUnneededParentheses(op);
            }
        }
        /// <summary>
        /// Applies the consensus theorem X*Y + {X}*Z + Y*Z = X*Y + {X}*Z within one line of at
        /// least three terms, deleting the redundant term t1. Only terms with exactly two variables
        /// take part. All matching runs on the copies q1 to q3, so the deletions used for testing
        /// never touch the tree; only t1.Delete changes it, and the method returns right after that
        /// first deletion.
        /// </summary>
        public static bool Consensus(Operator op, ref StepData prevStep, out StepData step)
        {
            // The step is created up front, labelled Consensus, whatever the outcome; this rule
            // places no tags.
            step = new StepData("Consensus",op);
            List<Operator> lines = Parser.GetLines(op);
            bool didSomething = false;

            foreach (Operator line in lines)
            {
                List<Term> terms = Parser.GetTerms(line);
                if (terms.Count >= 3)
                {
                    foreach (Term t1 in terms)
                    {
                        if (t1.GetAllVariables().Count == 2)
                        {
                            foreach (Term t2 in terms)
                            {
                                if (t2.GetAllVariables().Count == 2)
                                {
                                    foreach (Term t3 in terms)
                                    {
                                        if (t3.GetAllVariables().Count == 2 &&
                                            t1 != t2 &&
                                            t1 != t3 &&
                                            t3 != t2)
                                        {
                                            // The copies are wrapped as Terms so that factors can
                                            // be deleted from them while testing.
                                            Term q1 = new Term(t1.Copy());
                                            Term q2 = new Term(t2.Copy());
                                            Term q3 = new Term(t3.Copy());

                                            // tempQ1AllVariables[0] and [1] are t1's two factors,
                                            // say Y and Z; one of the other terms must hold Y and
                                            // the other must hold Z.
                                            List<Operator> tempQ1AllVariables = q1.GetAllVariables();

                                            // Contains returns the matching operator inside the
                                            // copy or null, so null means that term lacks the
                                            // factor.
                                            Operator t2Variable = q2.Contains(tempQ1AllVariables[0]);
                                            Operator t3Variable = q3.Contains(tempQ1AllVariables[0]);

                                            // Case where t2 holds Y and t3 lacks it. Trace with
                                            // t1=B*C, t2=B*A, t3=C*{A}: B is removed from q2,
                                            // leaving A; C is removed from q3, leaving {A}; since
                                            // {A} is a Not whose inner operator matches A, t1=B*C
                                            // is deleted.
                                            if (t2Variable != null && t3Variable == null)
                                            {
                                                t2Variable.Delete();
                                                Operator t3NextVariable = q3.Contains(tempQ1AllVariables[1]);
                                                if (t3NextVariable == null)
                                                {
                                                    // If t3 also lacks t1's second factor, this t3
                                                    // cannot complete the pattern, and the next t3 is
                                                    // tried.
                                                    continue;
                                                }
                                                t3NextVariable.Delete();
                                                // With one factor deleted from each two-variable
                                                // copy, one factor remains in each, and these two
                                                // must be complements.
                                                Operator outVariable1 = q2.GetAllVariables()[0];
                                                Operator outVariable2 = q3.GetAllVariables()[0];
                                        
                                                // Either leftover may be the negated one. The Not's
                                                // first inner operator, GetChild().Right since a
                                                // Not's body is a Root chain, is compared with the
                                                // other leftover by canonical string.
                                                if (outVariable1 is Not)
                                                {
                                                    if (OperatorCompare(outVariable1.GetChild().Right, outVariable2))
                                                    {
                                                        didSomething = true;
                                                        // Only the original t1 is deleted; t2 and t3 stay,
                                                        // giving X*Y + {X}*Z.
                                                        t1.Delete(); 
                                                        return didSomething;
                                                    }
                                                }
                                                else
                                                {
                                                    if (outVariable2 is Not)
                                                    {
                                                        if (OperatorCompare(outVariable2.GetChild().Right, outVariable1))
                                                        {
                                                            didSomething = true;
                                                            t1.Delete(); 
                                                            return didSomething;
                                                        }   
                                                    }
                                                }
                                            }

                                            // Mirror case: t3 holds t1's first factor and t2 must
                                            // hold the second; the same complement test follows.
                                            if (t2Variable == null && t3Variable != null)
                                            {
                                                t3Variable.Delete();
                                                Operator t2NextVariable = q2.Contains(tempQ1AllVariables[1]);
                                                if (t2NextVariable != null)
                                                {
                                                    t2NextVariable.Delete();
                                                    Operator outVariable1 = q2.GetAllVariables()[0];
                                                    Operator outVariable2 = q3.GetAllVariables()[0];
                                        
                                                    if (outVariable1 is Not)
                                                    {
                                                        if (OperatorCompare(outVariable1.GetChild().Right, outVariable2))
                                                        {
                                                            didSomething = true;
                                                            t1.Delete(); 
                                                            return didSomething;
                                                        }   
                                                    }
                                                    else
                                                    {
                                                        if (outVariable2 is Not)
                                                        {
                                                            if (OperatorCompare(outVariable2.GetChild().Right, outVariable1))
                                                            {
                                                                didSomething = true;
                                                                t1.Delete(); 
                                                                return didSomething;
                                                            }   
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return didSomething;
        }
        
        /// <summary>
        /// A+0=A: deletes the first term that is exactly the constant 0, provided its line has
        /// other terms, so a line never becomes empty and a lone 0 stays. Tag slot numbers count
        /// the operands of Format from left to right, skipping gates: here A is 1, the deleted 0 is
        /// 2 and the surviving A on the right is 3. Every rule that tags with slot numbers follows
        /// this counting.
        /// </summary>
        public static bool Rule1(Operator op, ref StepData prevStep, out StepData step)
        {
            step = null;
            List<Operator> lines = Parser.GetLines(op);
            bool didSomething = false;
            foreach (Operator line in lines)
            {
                List<Term> terms = Parser.GetTerms(line);
                foreach (Term t in terms)
                {
                    List<Operator> vars = t.GetAllVariables();
                    if (vars.Count == 1)
                    {
                        if (vars[0].GetVar()== '0' && terms.Count > 1)
                        {
                            string UUID = Guid.NewGuid().ToString();
                            if (prevStep != null)
                            {
                                step = new StepData("A+0=A", op);
                                step.UUID = UUID;
                                step.Format = "A|+|0|=|A";
                                // newOp is the 0 in the previous snapshot, found by the path it
                                // has in the copy; Parser.GetTerms is then called on that
                                // operator, and the first term that is not a lone 0 is tagged as
                                // A.
                                Operator newOp = (prevStep.Op as Root).PathToOperator(vars[0].GetPath());
                                newOp.AddTag(new Tag(UUID, "0", "2", Tag.EquationSide.Left));
                                List<Term> terms2 = Parser.GetTerms(newOp);
                                foreach (Term t1 in terms2)
                                {
                                    List<Operator> vars2 = t1.GetAllVariables();
                                    if (!(vars2.Count == 1 && vars2[0].GetVar() == '0' && terms2.Count > 1))
                                        {
                                            t1.SetAllTags(new Tag(UUID, "A", "1", Tag.EquationSide.Left));
                                            break;
                                        }
                                }
                            }
                            
                            // The edit happens only after the old snapshot is tagged, since the
                            // lookup needs the path the 0 had before deletion.
                            vars[0].Delete();
                            
                            if (prevStep != null)
                            {
                                // terms still lists the deleted term, so the filter skips it by
                                // its lone-0 shape and tags the first remaining term as the
                                // right-hand A.
                                foreach (Term t1 in terms)
                                {
                                    List<Operator> vars3 = t1.GetAllVariables();
                                    if (!(vars3.Count == 1 && vars3[0].GetVar() == '0' && terms.Count > 1))
                                    {
                                        t1.SetAllTags(new Tag(UUID, "A", "3", Tag.EquationSide.Right));
                                        break;
                                    }   
                                }
                            }
                            didSomething = true;
                        }                        
                    }

                    if (didSomething)
                    {
                        break;
                    }
                }
                if (didSomething)
                {
                    break; 
                }
            }

            return didSomething;

        }
        /// <summary>
        /// A+1=1: in the first line with more than one term that contains a term consisting only of
        /// 1, every term is deleted and a single new 1 becomes the line's content, so A*B+1+C
        /// becomes 1. In the previous snapshot the first lone 1 is tagged as slot 2 and every other
        /// term as A.
        /// </summary>
        public static bool Rule2(Operator op, ref StepData prevStep, out StepData step)
        {
            step = null;
            List<Operator> lines = Parser.GetLines(op);
            bool didSomething = false;
            foreach (Operator line in lines)
            {
                // one is reset for each line, but the method stops after the first line it
                // rewrites.
                bool one = false;
                List<Term> terms = Parser.GetTerms(line);
                if (terms.Count > 1)
                {
                    foreach (Term t in terms)
                    {
                        List<Operator> vars = t.GetAllVariables();
                        if (vars.Count == 1)
                        {
                            if (vars[0].GetVar() == '1')
                            {
                                one = true;
                                didSomething = true;
                                break;
                            }
                        }
                    }

                    if (one)
                    {
                        string UUID = Guid.NewGuid().ToString();

                        if (prevStep != null)
                        {
                            step = new StepData("A+1=1", op);
                            step.UUID = UUID;
                            step.Format = "A|+|1|=|1";
                            // The whole line of the previous snapshot is located by the line's
                            // path, so every one of its terms can be tagged.
                            List<Term> terms2 =
                                Parser.GetTerms((prevStep.Op as Root).PathToOperator(line.GetPath()));
                            bool one2 = false;
                            foreach (Term t in terms2)
                            {
                                List<Operator> tempVars = t.GetAllVariables();
                                if (tempVars.Count == 1 && tempVars[0].GetVar() == '1' && !one2)
                                {
                                    one2 = true;
                                    t.SetAllTags(new Tag(UUID, "1", "2", Tag.EquationSide.Left));
                                }
                                else
                                {
                                    t.SetAllTags(new Tag(UUID, "A", "1", Tag.EquationSide.Left));   
                                }
                            }
                        }
                        
                        // Terms are read afresh from the line and all are removed, leaving the
                        // line empty for the new 1.
                        foreach (Term t in Parser.GetTerms(line))
                        {
                            t.Delete();
                        }

                        Operator variable = new Variable('1');

                        if (prevStep != null)
                        {
                            variable.AddTag(new Tag(UUID, "1", "3", Tag.EquationSide.Right));
                        }
                        // The new 1 is linked by hand in both directions as the line's first
                        // operator; no gate is added because no other operator is expected after
                        // the deletions.
                        line.Right = variable;
                        variable.Left = line;
                            
                        didSomething = true;
                        break;
                    }
                }
            }

            return didSomething;

        }
        
        /// <summary>
        /// A*0=0: the first term with more than one factor that contains a plain Variable 0 is
        /// replaced as a whole by a single new 0, so A*0*B becomes 0. A 0 inside a Not or
        /// parentheses is not a direct Variable factor and does not match; lone-0 terms are left to
        /// Rule1.
        /// </summary>
        public static bool Rule3(Operator op, ref StepData prevStep, out StepData step)
        {
            step = null;
            List<Operator> lines = Parser.GetLines(op);
            List<Term> terms = new List<Term>();
            bool didSomething = false;
            foreach (Operator line in lines)
            {
                terms.AddRange(Parser.GetTerms(line));
            }

            foreach (Term t in terms)
            {
                if (t.GetAllVariables().Count > 1)
                {
                    foreach (Operator op2 in t.GetAllVariables())
                    {
                        // Only Variable factors are tested, and the break below sits inside this
                        // branch, so scanning continues past Nots and parentheses.
                        if (op2 is Variable)
                        {
                            if (op2.GetVar() == '0')
                            {
                                string UUID = Guid.NewGuid().ToString();
                                
                                if (prevStep != null)
                                {
                                    step = new StepData("A*0=0", op);
                                    step.UUID = UUID;
                                    step.Format = "A|*|0|=|0";
                                    // A Term built from the 0's old position gives the whole
                                    // product in the previous snapshot; only the first 0 there is
                                    // tagged as slot 2, and every other factor, including further
                                    // 0s, as A.
                                    Term prevStepTerm =
                                        new Term((prevStep.Op as Root).PathToOperator(op2.GetPath()));
                                    bool one = false;
                                    foreach (Operator op3 in prevStepTerm.GetAllVariables())
                                    {
                                        if (op3.GetVar() == '0' && !one)
                                        {
                                            one = true;
                                            op3.AddTag(new Tag(UUID, "0", "2", Tag.EquationSide.Left));
                                        }
                                        else
                                        {
                                            op3.AddTag(new Tag(UUID, "A", "1", Tag.EquationSide.Left));
                                        }
                                    }
                                }
                                
                                Operator newVariable = new Variable('0');
                                
                                if (prevStep != null)
                                {
                                    newVariable.AddTag(new Tag(UUID, "0", "3", Tag.EquationSide.Right));
                                }
                                // Replace swaps the whole term for the new 0, so all its factors,
                                // including any other 0s, vanish in one step.
                                t.Replace(newVariable);
                                didSomething = true;
                            }

                            if (didSomething)
                            {
                                break;
                            }
                        }
                    }

                    if (didSomething)
                    {
                        break;
                    }
                }
            }

            return didSomething;
        }
        /// <summary>
        /// A*1=A: in the first multi-factor term containing a 1, every 1 is deleted when any other
        /// factor remains, so A*1*B becomes A*B. When every factor is 1, as in 1*1*1, all but the
        /// first 1 are deleted, so the term becomes 1 rather than empty.
        /// </summary>
        public static bool Rule4(Operator op, ref StepData prevStep, out StepData step)
        {
            step = null;
            List<Operator> lines = Parser.GetLines(op);
            List<Term> terms = new List<Term>();
            bool didSomething = false;
            foreach (Operator line in lines)
            {
                terms.AddRange(Parser.GetTerms(line));
            }

            foreach (Term t in terms)
            {
                if (t.GetAllVariables().Count > 1)
                {
                    List<Operator> vars = t.GetAllVariables();
                    int removeCount = 0;
                    bool skip = false;
                    // Counts the 1s; skip set means the term holds at least one 1 and is
                    // rewritten.
                    foreach (Operator variable in vars)
                    {
                        if (variable.GetVar() == '1')
                        {
                            removeCount++;
                            skip = true;
                        }
                    }

                    if (skip)
                    {
                        string UUID = Guid.NewGuid().ToString();

                        if (prevStep != null)
                        {
                            step = new StepData("A*1=A", op);
                            step.UUID = UUID;
                            step.Format = "A|*|1|=|A";
                            // The previous snapshot's product is reached through its first
                            // factor's path; its 1s are tagged as slot 2 and its other factors as
                            // A.
                            Term prevStepTerm = new Term((prevStep.Op as Root).PathToOperator(vars[0].GetPath()));
                            foreach (Operator op2 in prevStepTerm.GetAllVariables())
                            {
                                if (op2.GetVar() == '1')
                                {
                                    op2.AddTag(new Tag(UUID, "1", "2", Tag.EquationSide.Left));
                                }
                                else
                                {
                                    op2.AddTag(new Tag(UUID, "A", "1", Tag.EquationSide.Left));
                                }
                            }
                        }
                        
                        // nonVarCount is the number of factors that are not 1; for A*1*B it is 3 -
                        // 1 = 2, so only the 1 is deleted.
                        int nonVarCount = vars.Count - removeCount;

                        if (nonVarCount >= 1)
                        {
                            foreach (Operator variable in vars)
                            {
                                if (variable.GetVar() == '1')
                                {
                                    variable.Delete();
                                }        
                            }
                        }
                        else
                        {
                            // Here every factor is 1 and the term has more than one, so keeping
                            // exactly the first 1 leaves the constant 1.
                            if (removeCount >= 2)
                            {
                                bool one = false;
                                foreach (Operator variable in vars)
                                {
                                    if (variable.GetVar() == '1')
                                    {
                                        if (one)
                                        {
                                            variable.Delete();
                                        }
                                        else
                                        {
                                            one = true;
                                        }
                                    }        
                                }   
                            }
                        }
                        
                        
                        if (prevStep != null)
                        {
                            // All surviving factors of the term become the right-hand A, slot 3.
                            t.SetAllTags(new Tag(UUID, "A", "3", Tag.EquationSide.Right));
                        }

                        didSomething = true;
                        break;
                    }
                }
            }

            return didSomething;
        }

        /// <summary>
        /// Deletes duplicate terms within each line as Rule5 does, but with no tags or StepData and
        /// without stopping after the first match: each ordered pair of distinct terms is compared,
        /// and t2 is deleted on a match. Returns true if anything was deleted.
        /// </summary>
        public static bool Rule5_No_Stop(Operator op)
        {
            List<Operator> lines = Parser.GetLines(op);
            bool didSomething = false;
            foreach (var line in lines)
            {
                List<Term> terms = Parser.GetTerms(line);
                foreach (Term t1 in terms)
                {
                    foreach (Term t2 in terms)
                    {
                        if (t1 != t2)
                        {
                            if (TermCompare(t1, t2))
                            {
                                t2.Delete();
                                didSomething = true;
                            }
                        }
                    }
                }

            }

            return didSomething;
        }
        /// <summary>
        /// A+A=A: finds the first pair of distinct terms in one line with equal canonical strings
        /// and deletes the second. Because TermToString sorts factors, B*A and A*B count as equal,
        /// so A*B+C+B*A becomes A*B+C. Terms in different lines are never compared.
        /// </summary>
        public static bool Rule5(Operator op, ref StepData prevStep, out StepData step)
        {
            step = null;
            List<Operator> lines = Parser.GetLines(op);
            bool didSomething = false;
            foreach (var line in lines)
            {
                List<Term> terms = Parser.GetTerms(line);
                foreach (Term t1 in terms)
                {
                    foreach (Term t2 in terms)
                    {
                        if (t1 != t2)
                        {

                            if (TermCompare(t1, t2))
                            {
                                string UUID = Guid.NewGuid().ToString();

                                if (prevStep != null)
                                {
                                    step = new StepData("A+A=A", op);
                                    step.UUID = UUID;
                                    step.Format = "A|+|A|=|A";
                                    // Both old terms are reached through the path of their
                                    // leftmost operator and tagged as slots 1 and 2.
                                    Term prevTerm1 =
                                        new Term((prevStep.Op as Root).PathToOperator(t1.GetLeftest().GetPath()));
                                    Term prevTerm2 =
                                        new Term((prevStep.Op as Root).PathToOperator(t2.GetLeftest().GetPath()));
                                    prevTerm1.SetAllTags(new Tag(UUID, "A", "1", Tag.EquationSide.Left));
                                    prevTerm2.SetAllTags(new Tag(UUID, "A", "2", Tag.EquationSide.Left));
                                }
                                
                                // The second term is removed only after tagging, while its path
                                // was still valid for the lookup; the kept t1 becomes the
                                // right-hand A.
                                t2.Delete();
                                
                                if (prevStep != null)
                                {
                                    t1.SetAllTags(new Tag(UUID, "A", "3", Tag.EquationSide.Right));
                                }
                                didSomething = true;
                            }

                            if (didSomething)
                            {
                                break;
                            }    
                        }
                        
                    }

                    if (didSomething)
                    {
                        break;
                    }
                }

                if (didSomething)
                {
                    break;
                }
            }

            return didSomething;
        }

        /// <summary>
        /// Entry point used by Solve: runs Rule6 with real edits.
        /// </summary>
        public static bool Rule6(Operator op, ref StepData prevStep, out StepData step)
        {
            return Rule6(op,ref prevStep, out step, false);
        }
        
        /// <summary>
        /// A+{A}=1 within one line: looks for two single-factor terms, one a Not and one a
        /// Variable, where the Not's first inner operator has the same variable character. Both
        /// terms are deleted and a 1 is appended, so A+{A}+C becomes C+1, which Rule2 reduces in a
        /// later round. With testRun true nothing is changed or tagged and only the match is
        /// reported; Factor uses this to probe a trial sum.
        /// </summary>
        public static bool Rule6(Operator op, ref StepData prevStep, out StepData step, bool testRun)
        {
            step = null;
            
            bool didSomething = false;
            foreach (Operator line in Parser.GetLines(op))
            {
                List<Term> terms = Parser.GetTerms(line);
                foreach (var t1 in terms)
                {
                    foreach (var t2 in terms)
                    {
                        List<Operator> t1VariablesList = t1.GetAllVariables();
                        List<Operator> t2VariablesList = t2.GetAllVariables();
                        // Only the character of the first operator under the Not is compared, via
                        // GetChild().Right.GetVar(); the order of the two terms in the line does
                        // not matter, since every ordered pair is tried.
                        if (t1VariablesList.Count == 1 && t2VariablesList.Count == 1 && t1 != t2 &&
                            t1VariablesList[0] is Not && t2VariablesList[0] is Variable &&
                            t1VariablesList[0].GetChild().Right.GetVar() == t2VariablesList[0].GetVar())
                        {
                            if (!testRun)
                            {
                                string UUID = Guid.NewGuid().ToString();
                                if (prevStep != null)
                                {
                                    step = new StepData("A+{A}=1", op);
                                    step.UUID = UUID;
                                    step.Format = "A|+|{A}|=|1";
                                    Term prevTerm1 =
                                        new Term((prevStep.Op as Root).PathToOperator(t1.GetLeftest().GetPath()));
                                    Term prevTerm2 =
                                        new Term((prevStep.Op as Root).PathToOperator(t2.GetLeftest().GetPath()));
                                    prevTerm2.SetAllTags(new Tag(UUID, "A", "1", Tag.EquationSide.Left));
                                    prevTerm1.SetAllTags(new Tag(UUID, "{A}", "2", Tag.EquationSide.Left));
                                }
                                
                                t1.Delete();
                                t2.Delete();
                                
                                // If other terms remain, an Or is appended first so the 1 joins
                                // the sum instead of sitting directly after the last term; on an
                                // emptied line the 1 is added alone.
                                if (line.GetSize() > 0)
                                {
                                    line.AddToEnd(new Or());
                                }

                                Operator variable = new Variable('1');
                                
                                if (prevStep != null)
                                {
                                    variable.AddTag(new Tag(UUID, "1", "3", Tag.EquationSide.Right));
                                }
                                line.AddToEnd(variable);
                            }

                            didSomething = true;
                        }
                        
                        if (didSomething)
                        {
                            break;
                        }
                    }
                    if (didSomething)
                    {
                        break;
                    }
                }
                
                if (didSomething)
                {
                    break;
                }
            }

            return didSomething;
        }
        
        /// <summary>
        /// A*A=A inside a product: the first two distinct factors of the same runtime type,
        /// Variable or Not, with equal canonical strings are reduced to one by deleting the second,
        /// so A*B*A becomes A*B and {C}*{C} becomes {C}. Parenthesised factors are never merged
        /// here.
        /// </summary>
        public static bool Rule7(Operator op, ref StepData prevStep, out StepData step)
        {
            step = null;
            List<Operator> lines = Parser.GetLines(op);
            bool didSomething = false;
            List<Term> terms = new List<Term>();
            foreach (Operator line in lines)
            {
                terms.AddRange(Parser.GetTerms(line));
            }
            
            foreach (Term t in terms)
            {
                List<Operator> vars = t.GetAllVariables();
                foreach (Operator var1 in vars)
                {
                    foreach (Operator var2 in vars)
                    {
                        if (var1 != var2)
                        {
                            // The same runtime type is required before the string comparison.
                            if (var1.GetType() == var2.GetType())
                            {
                                if ((var1 is Variable || var1 is Not) &&
                                    ( OperatorCompare(var1, var2)))
                                {
                                    string UUID = Guid.NewGuid().ToString();
                                    if (prevStep != null)
                                    {
                                        step = new StepData("A*A=A", op);
                                        step.UUID = UUID;
                                        step.Format = "A|*|A|=|A";
                                        Operator prevOp1 = (prevStep.Op as Root).PathToOperator(var1.GetPath());
                                        Operator prevOp2 = (prevStep.Op as Root).PathToOperator(var2.GetPath());
                                        prevOp1.AddTag(new Tag(UUID, "A", "1", Tag.EquationSide.Left));
                                        prevOp2.AddTag(new Tag(UUID, "A", "2", Tag.EquationSide.Left));
                                    }
                                    
                                    var2.Delete();
                                    
                                    if (prevStep != null)
                                    {
                                        var1.AddTag(new Tag(UUID, "A", "3", Tag.EquationSide.Right));
                                    }
                                    didSomething = true;
                                }
                            }
                        }
                        if (didSomething)
                        {
                            break;
                        }
                    }
                    if (didSomething)
                    {
                        break;
                    }
                }
                if (didSomething)
                {
                    break;
                }
            }

            return didSomething;
        }
        
        /// <summary>
        /// A*{A}=0: the first product containing a Not and a Variable where the Not's first inner
        /// operator equals the Variable is replaced entirely by 0, so A*B*{A} becomes 0; Rule1 can
        /// then drop that 0 from a longer sum in a later round.
        /// </summary>
        public static bool Rule8(Operator op, ref StepData prevStep, out StepData step)
        {
            step = null;
            List<Operator> lines = Parser.GetLines(op);
            bool didSomething = false;
            List<Term> terms = new List<Term>();
            foreach (Operator line in lines)
            {
                terms.AddRange(Parser.GetTerms(line));
            }
            
            foreach (var t in terms)
            {
                foreach (Operator var1 in t.GetAllVariables())
                {
                    foreach (Operator var2 in t.GetAllVariables())
                    {
                        if (var1 != var2)
                        {
                            // Only the Not-then-Variable pairing is tested, but since every
                            // ordered pair is visited, the two factors may appear in either order
                            // in the term.
                            if (var1 is Not && var2 is Variable &&
                                OperatorCompare(var1.GetChild().Right, var2))
                            {
                                string UUID = Guid.NewGuid().ToString();
                                if (prevStep != null)
                                {
                                    step = new StepData("A*{A}=0", op);
                                    step.UUID = UUID;
                                    step.Format = "A|*|{A}|=|0";
                                    Operator prevVar1 = (prevStep.Op as Root).PathToOperator(var1.GetPath());
                                    Operator prevVar2 = (prevStep.Op as Root).PathToOperator(var2.GetPath());
                                    prevVar2.AddTag(new Tag(UUID, "A", "1", Tag.EquationSide.Left));
                                    prevVar1.AddTag(new Tag(UUID, "{A}", "2", Tag.EquationSide.Left));
                                }
                                
                                Operator newVar = new Variable('0');

                                if (prevStep != null)
                                {
                                    newVar.AddTag(new Tag(UUID, "0", "3", Tag.EquationSide.Right));
                                }
                                // ReplaceLine swaps out the whole term, not just the matched pair,
                                // because one contradictory pair makes the entire product 0.
                                t.ReplaceLine(newVar);
                                didSomething = true;
                            }
                        }
                        if (didSomething)
                        {
                            break;
                        }
                    }
                    if (didSomething)
                    {
                        break;
                    }
                }
                if (didSomething)
                {
                    break;
                }
            }

            return didSomething;
        }

        /// <summary>
        /// {{A}}=A: finds the first Not whose body is exactly one operator that is itself a Not,
        /// then switches both Nots to parentheses, inner first. The result is nested parentheses
        /// around A, which the RemoveUnneededParentheses call made after each successful rule can
        /// flatten.
        /// </summary>
        public static bool Rule9(Operator op, ref StepData prevStep, out StepData step)
        {
            step = null;
            List<Operator> lines = Parser.GetLines(op);
            List<Term> terms = new List<Term>();
            bool didSomething = false;
            foreach (Operator line in lines)
            {
                terms.AddRange(Parser.GetTerms(line));
            }

            foreach (Term t in terms)
            {
                foreach (Operator op2 in t.GetAllVariables())
                {
                    if (op2 is Not)
                    {
                        // Has to have Not followed by Not
                        if (op2.GetChild().GetSize() == 1 && op2.GetChild().Right is Not)
                        {
                            string UUID = Guid.NewGuid().ToString();
                            if (prevStep != null)
                            {
                                step = new StepData("{{A}}=A", op);
                                step.UUID = UUID;
                                step.Format = "{{A}}|=|A";
                                // The outer Not of the old snapshot takes the whole left-hand slot
                                // {{A}}.
                                Operator prevOp = (prevStep.Op as Root).PathToOperator(op2.GetPath());
                                prevOp.AddTag(new Tag(UUID, "{{A}}", "1", Tag.EquationSide.Left));
                            }
                            
                            // Move the var to the main chain and delete Nots
                            Operator notSwitchedVar = op2.GetChild().Right;
                            // NotSwitchParentheses returns an operator whose child holds the
                            // former inner Not's body; the terms of that body are tagged as the
                            // right-hand A.
                            Operator baseOp = notSwitchedVar.NotSwitchParentheses();

                            if (prevStep != null)
                            {
                                List<Term> resultTerms = Parser.GetTerms(baseOp.GetChild());
                                foreach (Term t1 in resultTerms)
                                {
                                    t1.SetAllTags(new Tag(UUID, "A", "2", Tag.EquationSide.Right));
                                }
                            }
                            
                            // Switching the outer Not last keeps op2's child intact until the
                            // inner Not has been read and rewritten.
                            op2.NotSwitchParentheses();
                            didSomething = true;
                        }
                        
                        if (didSomething)
                        {
                            break;
                        }
                    }
                }
                if (didSomething)
                {
                    break;
                }
            }

            return didSomething;
        }

        /// <summary>
        /// Absorption A+A*B=A within one line: a longer term t2 is deleted when every factor of the
        /// shorter t1 also appears in it. Trace with t1=A, t2=A*B: A is found and removed from the
        /// copy, allSame stays true and A*B is deleted. With t1=A*C and t2=A*B*D, C is not found
        /// and nothing changes.
        /// </summary>
        public static bool Rule10(Operator op, ref StepData prevStep, out StepData step)
        {
            step = null;
            List<Operator> lines = Parser.GetLines(op);
            bool didSomething = false;
            foreach (Operator line in lines)
            {
                List<Term> terms = Parser.GetTerms(line);
                foreach (Term t1 in terms)
                {
                    foreach (Term t2 in terms)
                    {
                        if (t1 != t2)
                        {
                            // Requiring strictly more factors in t2 leaves terms of equal length
                            // to Rule5.
                            if (t2.GetAllVariables().Count > t1.GetAllVariables().Count)
                            {
                                List<Operator> t1VarList = t1.GetAllVariables();
                                // Copy t2 to edit
                                Term tempT2 = new Term(t2.Copy());
                                // allSame turns false as soon as one factor of t1 has no match in
                                // t2.
                                bool allSame = true;
                                foreach (Operator t1Var in t1VarList)
                                {
                                    bool anySame = false;
                                    foreach (Operator t2Var in tempT2.GetAllVariables())
                                    {
                                        if (OperatorCompare(t1Var, t2Var))
                                        {
                                            anySame = true;
                                            // Matches are deleted from the copy tempT2, so the
                                            // real t2 stays intact until the decision; every
                                            // factor of the copy equal to t1Var is deleted there.
                                            t2Var.Delete();
                                        }

                                    }
                                    if (!anySame)
                                    {
                                        allSame = false;   
                                    }
                                }
                                
                                if (allSame)
                                {
                                    string UUID = Guid.NewGuid().ToString();
                    
                                    if (prevStep != null)
                                    {
                                        step = new StepData("A+A*B=A", op);
                                        step.UUID = UUID;
                                        step.Format = "A|+|A|*|B|=|A";
                                        Term prevTerm1 =
                                            new Term((prevStep.Op as Root).PathToOperator(t1.GetLeftest().GetPath()));
                                        Term prevTerm2 =
                                            new Term((prevStep.Op as Root).PathToOperator(t2.GetLeftest().GetPath()));
                                        prevTerm1.SetAllTags(new Tag(UUID, "A", "1", Tag.EquationSide.Left));
                                        List<Operator> prevOpsT1 = prevTerm1.GetAllVariables();
                                        List<Operator> prevOpsT2 = prevTerm2.GetAllVariables();
                                        // overlap collects, for each factor of the old t1, the
                                        // equal factor in the old t2; those become slot 2 (A) and
                                        // the rest of t2 slot 3 (B).
                                        List<Operator> overlap = new List<Operator>();
                                        foreach (Operator prevOp1 in prevOpsT1)
                                        {
                                            Operator prevOp2 = prevTerm2.Contains(prevOp1);
                                            overlap.Add(prevOp2);
                                        }

                                        foreach (var o1 in overlap)
                                        {
                                            o1.AddTag(new Tag(UUID, "A", "2", Tag.EquationSide.Left));
                                        }

                                        // Except removes the overlapping factors from t2's list,
                                        // so only the extra factors get the B tag.
                                        prevOpsT2 = prevOpsT2.Except(overlap).ToList();
                                        foreach (var o1 in prevOpsT2)
                                        {
                                            o1.AddTag(new Tag(UUID, "B", "3", Tag.EquationSide.Left));
                                        }
                                    }
                                    
                                    // Only the longer term is deleted. t1 is tagged as the
                                    // right-hand A, and unlike the tags above, this tagging runs
                                    // with or without a previous step.
                                    t2.Delete();
                                    t1.SetAllTags(new Tag(UUID, "A", "4", Tag.EquationSide.Right));

                                    didSomething = true;
                                }
                            }

                            if (didSomething)
                            {
                                break;
                            }
                        }
                    }
                    if (didSomething)
                    {
                        break;
                    }
                }
                if (didSomething)
                {
                    break;
                }
            }
            
            return didSomething;
        }
        
        /// <summary>
        /// Removes a factor from a longer term when a single-factor term in the same line is its
        /// complement: A*B+{A} becomes B+{A} and {A}*B+A becomes B+A. Sizes are compared on copies,
        /// but the deletion happens in the real term2. Unlike Rule11, term2 may have any number of
        /// factors above term's, and only the first match found is applied.
        /// </summary>
        public static bool Rule11_NoFactor(Operator op, ref StepData prevStep, out StepData step)
        {
            step = null;
            List<Operator> lines = Parser.GetLines(op);
            bool didSomething = false;
            foreach (Operator line in lines)
            {
                List<Term> tempTerms = Parser.GetTerms(line);
                foreach (Term term in tempTerms)
                {
                    foreach (Term term2 in tempTerms)
                    {
                        if (term != term2)
                        {
                            // Copies are built from each term's first operator so factor counts
                            // can be read without touching the tree.
                            Term t1 = new Term(term.Copy().Right);
                            Term t2 = new Term(term2.Copy().Right);

                            // The shorter copy decides which term may be the lone complement;
                            // pairs of equal length are skipped.
                            if (t1.GetAllVariables().Count < t2.GetAllVariables().Count)
                            {
                                string UUID = Guid.NewGuid().ToString();
                                // term is a lone Not such as {A}: a plain Variable with the Not's
                                // first inner character is built and searched for in term2.
                                if (t1.GetAllVariables().Count == 1 && t1.GetAllVariables()[0] is Not)
                                {
                                    Operator checkVar =new Variable(t1.GetAllVariables()[0].GetChild().Right.GetVar());
                                    // Contains searches the real term2, so the operator it returns
                                    // can be deleted directly, while the probe Variable itself
                                    // belongs to no tree.
                                    Operator foundOperator = term2.Contains(checkVar);
                                    if (foundOperator != null)
                                    {
                                        if (prevStep != null)
                                        {
                                            step = new StepData("A*B+{A}=B+{A}", op);
                                            step.UUID = UUID;
                                            step.Format = "A|*|B|+|{A}|=|B|+|{A}";
                                            Operator prevOp1 = (prevStep.Op as Root).PathToOperator(foundOperator.GetPath());
                                            prevOp1.AddTag(new Tag(UUID, "A", "1", Tag.EquationSide.Left));
                                            // A Term built from the matched factor's old position
                                            // gives the rest of that product; the list returned by
                                            // GetAllVariablesWithFilter(prevOp1) is tagged as B.
                                            Term prevTerm1 = new Term(prevOp1);
                                            foreach (Operator op1 in prevTerm1.GetAllVariablesWithFilter(prevOp1))
                                            {
                                                op1.AddTag(new Tag(UUID, "B", "2", Tag.EquationSide.Left));
                                            }

                                            Operator prevOp2 =
                                                (prevStep.Op as Root).PathToOperator(term.GetLeftest().GetPath());
                                            prevOp2.AddTag(new Tag(UUID, "{A}", "3", Tag.EquationSide.Left));
                                        }
                                        
                                        // Delete op
                                        foundOperator.Delete();
                                        
                                        // After the deletion the shortened term2 is the right-hand
                                        // B and the lone term the right-hand complement, slots 4
                                        // and 5.
                                        if (prevStep != null)
                                        {
                                            term2.SetAllTags(new Tag(UUID, "B", "4", Tag.EquationSide.Right));
                                            term.SetAllTags(new Tag(UUID, "{A}", "5", Tag.EquationSide.Right));
                                        }
                                        
                                        didSomething = true;   
                                    }
                                }
                                else if (t1.GetAllVariables().Count == 1 &&t1.GetAllVariables()[0] is Variable)
                                {
                                    // term is a lone Variable such as A: a Not over a Root holding
                                    // a copy of A is built, the same Not-over-Root shape that
                                    // ConvertToPOS creates, and searched for in term2.
                                    Operator newVar = new Variable(t1.GetAllVariables()[0].GetVar());
                                    Not notOp = new Not();
                                    Root root = new Root();
                                    root.AddToEnd(newVar);
                                    notOp.SetChild(root);
                                    Operator foundOperator = term2.Contains(notOp);
                                    
                                    if (foundOperator != null)
                                    {
                                        if (prevStep != null)
                                        {
                                            step = new StepData("{A}*B+A=B+A", op);
                                            step.UUID = UUID;
                                            step.Format = "{A}|*|B|+|A|=|B|+|A";
                                            Operator prevOp1 = (prevStep.Op as Root).PathToOperator(foundOperator.GetPath());
                                            prevOp1.AddTag(new Tag(UUID, "{A}", "1", Tag.EquationSide.Left));
                                            Term prevTerm1 = new Term(prevOp1);
                                            List<Operator> prevTerm1VariablesButNot1 = prevTerm1.GetAllVariablesWithFilter(prevOp1);
                                            foreach (Operator op1 in prevTerm1VariablesButNot1)
                                            {
                                                op1.AddTag(new Tag(UUID, "B", "2", Tag.EquationSide.Left));
                                            }
                                            Term prevTerm2 = new Term((prevStep.Op as Root).PathToOperator(term.GetLeftest().GetPath()));
                                            prevTerm2.SetAllTags(new Tag(UUID, "A", "3", Tag.EquationSide.Left));    
                                        }
                                        
                                        // Delete op
                                        foundOperator.Delete();
                                        
                                        if (prevStep != null)
                                        {
                                            term2.SetAllTags(new Tag(UUID, "B", "4", Tag.EquationSide.Right));   
                                            term.SetAllTags(new Tag(UUID, "A", "5", Tag.EquationSide.Right));       
                                        }
                                        didSomething = true;    
                                    }
                                }
                            }
                        }

                        if (didSomething)
                        {
                            break;   
                        }
                    }

                    if (didSomething)
                    {
                        break;
                    }
                }

                if (didSomething)
                {
                    break;
                }
            }
            return didSomething;
        }
        
        /// <summary>
        /// Entry point used by Solve: runs Rule11 with real edits.
        /// </summary>
        public static bool Rule11(Operator op, ref StepData prevStep, out StepData step)
        {
            return Rule11(op, ref prevStep, out step, false);
        }
        
        /// <summary>
        /// Pairs a single-factor term t1 with a two-factor term t2 in the same line and deletes
        /// from t2 the factor that is t1's complement: A+{A}*B becomes A+B and {A}+A*B becomes
        /// {A}+B. With testRun true it only reports whether such a pair exists, with no edits and
        /// no step; Factor uses it on a trial sum. No tags are set, only the StepData label and
        /// UUID.
        /// </summary>
        public static bool Rule11(Operator op, ref StepData prevStep, out StepData step, bool testRun)
        {
            step = null;
            List<Operator> lines = Parser.GetLines(op);
            bool didSomething = false;
            foreach (Operator line in lines)
            {
                List<Term> terms = Parser.GetTerms(line);
                foreach (Term t1 in terms)
                {
                    foreach (Term t2 in terms)
                    {
                        if (t1 != t2)
                        {
                            if (t1.GetAllVariables().Count < t2.GetAllVariables().Count
                                && t1.GetAllVariables().Count == 1 && t2.GetAllVariables().Count == 2)
                            {
                                // t1 is copied so the comparison Not built below owns its own
                                // nodes.
                                Term tempT1 = new Term(t1.Copy());
                                
                                string UUID = Guid.NewGuid().ToString();
                                
                                if (!(tempT1.GetAllVariables()[0] is Not))
                                {
                                    // For a plain t1 such as A, the complement {A} is built as a
                                    // Not over a Root holding a copy of A and compared with each
                                    // Not factor of t2.
                                    Operator notOp = new Not();
                                    Operator rootOp = new Root();
                                    notOp.SetChild(rootOp);
                                    rootOp.AddToEnd(tempT1.Copy().Right);

                                    foreach (Operator variable in t2.GetAllVariables())
                                    {
                                        if (variable is Not)
                                        {
                                            List<Operator> l1 = new List<Operator>();
                                            l1.Add(variable);
                                            List<Operator> l2 = new List<Operator>();
                                            l2.Add(notOp);

                                            // Single-element lists reuse ListCompare, so the check
                                            // is by canonical string rather than by reference.
                                            if (ListCompare(l2, l1))
                                            {
                                                if (!testRun)
                                                {
                                                    if (prevStep != null)
                                                    {
                                                        step = new StepData("{A}*B+A=B+A", op);
                                                        step.UUID = UUID;
                                                        step.Format = "{A}|*|B|+|A|=|B|+|A";
                                                    }
                                                    variable.Delete();
                                                }

                                                didSomething = true;
                                            }
                                        }

                                        if (didSomething)
                                        {
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // For t1 = {A}, nCheck is the first operator inside the copied
                                    // Not, here A, compared with each factor of t2.
                                    Operator nCheck =  tempT1.Copy().Right.GetChild().Right;
                                    foreach (Operator op1 in t2.GetAllVariables())
                                    {
                                        if (OperatorCompare(nCheck, op1))
                                        {
                                            if (!testRun)
                                            {
                                                if (prevStep != null)
                                                {
                                                    step = new StepData("A*B+{A}=B+{A}", op);
                                                    step.UUID = UUID;
                                                    step.Format = "A|*|B|+|{A}|=|B|+|{A}";
                                                }
                                                // Only the complementary factor is deleted, leaving
                                                // the other factor of t2 as a one-factor term.
                                                op1.Delete();
                                            }

                                            didSomething = true;
                                        }

                                        if (didSomething)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            
                            if (didSomething)
                            {
                                break;
                            }
                        }
                    }

                    if (didSomething)
                    {
                        break;
                    }
                }

                if (didSomething)
                {
                    break;
                }
            }

            return didSomething;
        }

        /// <summary>
        /// {1}=0 and {0}=1: for the first Not whose body is exactly one operator with nothing after
        /// it, and whose character is 1 or 0, the constant is flipped in place and the Not wrapper
        /// removed. The null checks skip empty Nots. Returns right after one rewrite; no tags are
        /// set.
        /// </summary>
        public static bool Rule12(Operator op, ref StepData prevStep, out StepData step)
        {
            step = null;
            List<Operator> lines = Parser.GetLines(op);
            List<Term> terms = new List<Term>();
            foreach (Operator line in lines)
            {
                terms.AddRange(Parser.GetTerms(line));
            }

            foreach (Term t in terms)
            {
                foreach (var v1 in t.GetAllVariables())
                {
                    if (v1 is Not && v1.GetChild() != null && v1.GetChild().Right != null && v1.GetChild().GetSize() == 1 &&
                        v1.GetChild().Right.Right == null)
                    {
                        if (v1.GetChild().Right.GetVar() == '1' || v1.GetChild().Right.GetVar() == '0')
                        {
                            string UUID = Guid.NewGuid().ToString();
                            Operator o1 = v1.GetChild().Right;

                            if (o1.GetVar() == '1')
                            {
                                if (prevStep != null)
                                {
                                    step = new StepData("{1}=0", op);
                                    step.UUID = UUID;
                                    step.Format = "{1}|=|0";
                                }
                                // The constant is changed before NotDelete, so once the wrapper is
                                // gone the surviving operator already holds the negated value.
                                o1.SetVar('0');
                            }
                            else
                            {
                                if (prevStep != null)
                                {
                                    step = new StepData("{0}=1", op);
                                    step.UUID = UUID;
                                    step.Format = "{0}|=|1";
                                }
                                o1.SetVar('1');    
                            }
                            
                            // NotDelete removes the wrapper after the flip; the method then
                            // returns at once, since the term lists read above no longer match the
                            // tree.
                            v1.NotDelete();

                            return true;
                        }
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Multiplies out the first parenthesised factor found in a multi-factor term: for A*(B+C)
        /// the group is removed from the term, its remaining factors are copied, and the term is
        /// replaced by the chain Or, A, And, B, Or, A, And, C, Or, giving A*B+A*C. Terms with a
        /// single factor, including a lone group, are left alone.
        /// </summary>
        public static bool Distribution(Operator op, ref StepData prevStep, out StepData step)
        {
            step = null;
            List<Operator> lines = Parser.GetLines(op);
            List<Term> terms = new List<Term>();
            bool didSomething = false;
            foreach (Operator line in lines)
            {
                terms.AddRange(Parser.GetTerms(line));
            }

            foreach (Term t in terms)
            {
                // newOp is a Root scratch chain; only newOp.Right, the first Or, is handed to
                // ReplaceLine.
                Operator newOp = new Root();
                Term nTerm = null;
                if (t.GetAllVariables().Count > 1)
                {
                    foreach (Operator op1 in t.GetAllVariables())
                    {
                        if (op1 is Parentheses)
                        {
                            string UUID = Guid.NewGuid().ToString();
                            if (prevStep != null)
                            {
                                step = new StepData("Distribution", op);
                                step.UUID = UUID;
                            }
                            
                            // The group is detached first, so the copy of t taken next holds only
                            // the other factors; the group's inner terms are still read from
                            // op1.GetChild() afterwards.
                            op1.Delete();

                            Operator clone = new Root();
                            clone.AddToEnd(t.Copy().Right);
                            
                            nTerm = new Term(clone);
                            
                            // The chain starts with an Or and each product is followed by one, so
                            // every new product is bounded by Or gates.
                            newOp.AddToEnd(new Or());   
                            
                            foreach (Term t2 in Parser.GetTerms(op1.GetChild()))
                            {
                                // A fresh copy of the remaining factors is made for each product,
                                // so the new terms share no nodes.
                                newOp.AddToEnd(nTerm.Copy().Right);
                                newOp.AddToEnd(new And());
                                newOp.AddToEnd(t2.Copy().Right);
                                newOp.AddToEnd(new Or());
                            }
                            t.ReplaceLine(newOp.Right);
                            didSomething = true;
                        }
                        if (didSomething)
                        {
                            break;
                        }
                    }
                }
                if (didSomething)
                {
                    break;
                }

            }

            return didSomething;
        }

        /// <summary>
        /// Factors two products that share factors, A*B+A*C into A*(B+C), but only when the
        /// leftover sum would then simplify by Rule11 or Rule6. Trace with A*B+A*{B}: A is common,
        /// the leftovers are B and {B}, and Rule6 in test mode matches B+{B}, giving A*(B+{B}).
        /// Both terms need at least two factors and t1 at least as many as t2.
        /// </summary>
        public static bool Factor(Operator op, ref StepData prevStep, out StepData step)
        {
            step = null;
            List<Operator> lines = Parser.GetLines(op);
            bool done = false;
            foreach (Operator line in lines)
            {
                List<Term> terms = Parser.GetTerms(line);
                foreach (Term t1 in terms)
                {
                    foreach (Term t2 in terms)
                    {
                        if (t1 != t2)
                        {
                            if (t1.GetAllVariables().Count >= 2 && 
                                t2.GetAllVariables().Count >= 2 &&
                                t1.GetAllVariables().Count >= t2.GetAllVariables().Count)
                            {
                                // Clone t1 and t2
                                Term qt1 = new Term(t1.Copy().Right);
                                // Working on copies lets the common factors be stripped without
                                // touching t1 and t2 unless the rewrite goes ahead.
                                Term qt2 = new Term(t2.Copy().Right);
                                List<Operator> commonFactors = new List<Operator>();

                                // Remove Overlap
                                foreach (Operator t1Factor in qt1.GetAllVariables())
                                {
                                    // Each factor of qt1 with an equal factor in qt2 is recorded
                                    // as a copy and deleted from both, so after the loop qt1 and
                                    // qt2 hold only the leftovers.
                                    Operator t2Factor = qt2.Contains(t1Factor);
                                    if (t2Factor != null)
                                    {
                                        commonFactors.Add(t1Factor.Copy());
                                        t2Factor.Delete();
                                        t1Factor.Delete();
                                    }
                                }

                                // Check if T1 and T2 aren't empty
                                if (qt1.Copy().Right != null && qt2.Copy().Right != null)
                                {
                                    // Setup Distribution
                                    Operator combo = new Root();
                                    // Both leftovers must be non-empty; combo is the trial sum
                                    // leftover1 + leftover2 that becomes the body of the
                                    // parentheses.
                                    combo.AddToEnd(qt1.Copy().Right);
                                    combo.AddToEnd(new Or());
                                    combo.AddToEnd(qt2.Copy().Right);

                                    // A null previous step together with testRun true makes both
                                    // probes pure checks: no tags, no StepData and no edits to
                                    // combo.
                                    StepData temp = null;

                                    // Pretend Rule11 and 6 was with combo
                                    bool doRule11 = Rule11(combo, ref temp, out var temp2, true);
                                    bool doRule6 = Rule6(combo, ref temp, out temp2, true);

                                    
                                    // Without a follow-up simplification the rewrite is skipped; a
                                    // factored form that simplifies no further could be multiplied
                                    // out again by Distribution.
                                    if (doRule11 || doRule6)
                                    {
                                        string UUID = Guid.NewGuid().ToString();
                                        if (prevStep != null)
                                        {
                                            step = new StepData("A*B+A*C=A*(B+C)", op);  
                                            step.UUID = UUID;
                                            step.Format = "A|*|B|+|A|*|C|=|A|*(|B|+|C|)";
                                        }
                                        
                                        // The trial sum itself becomes the group's body, so the
                                        // factored form is the common factors joined by And, then
                                        // And, then the parentheses.
                                        Operator parentheses = new Parentheses();
                                        parentheses.SetChild(combo);

                                        // endResult starts as the first common factor copy; the
                                        // others and the group are chained after it with And
                                        // gates.
                                        Operator endResult = null;
                                        foreach (Operator commonFactor in commonFactors)
                                        {
                                            if (endResult == null)
                                            {
                                                endResult = commonFactor;
                                            }
                                            else
                                            {
                                                endResult.AddToEnd(new And());
                                                endResult.AddToEnd(commonFactor);
                                                
                                            }
                                        }

                                        // With no common factor endResult stays null and nothing
                                        // changes; otherwise t2 is deleted and t1 is replaced by
                                        // the factored product, which takes t1's place in the
                                        // line.
                                        if (endResult != null)
                                        {
                                            endResult.AddToEnd(new And());
                                            endResult.AddToEnd(parentheses);
                                            t2.Delete();
                                            t1.ReplaceLine(endResult);
                                            done = true;
                                        }
                                    }
                                }
                            }
                        }
                        if (done)
                        {
                            break;
                        }
                    }
                    if (done)
                    {
                        break;
                    }
                }
                if (done)
                {
                    break;
                }
            }
            return done;
        }
        
        
        /// <summary>
        /// Builds an order-independent key for a product: each factor becomes its variable
        /// character, or, for a Not or parentheses, the sorted keys of the body's terms joined by
        /// '+' inside '{}' or '()', recursing as deep as needed. The factor strings are then sorted
        /// and concatenated, so B*A and A*B both give AB and (C+B) gives (B+C). Sorting uses the
        /// default string comparer.
        /// </summary>
        public static string TermToString(Term t)
        {
            string output = "";
            List<string> tempList = new List<string>();
            foreach (Operator o in t.GetAllVariables())
            {
                if (o is Not)
                {
                    List<string> tempList2 = new List<string>();
                    foreach (Term t2 in Parser.GetTerms(o.GetChild()))
                    {
                        tempList2.Add(TermToString(t2));
                    }
                    tempList2.Sort();
                    string tempOut = "";
                    foreach (string s in tempList2)
                    {
                        tempOut += s + "+";
                    }
                    // Cuts the trailing '+'; the body must yield at least one term, otherwise the
                    // length passed to Substring is -1 and an ArgumentOutOfRangeException is
                    // thrown.
                    tempOut = tempOut.Substring(0, tempOut.Length - 1);
                    
                    tempList.Add("{" + tempOut + "}");  
                }
                else if (o is Parentheses)
                {
                    List<string> tempList2 = new List<string>();
                    foreach (Term t2 in Parser.GetTerms(o.GetChild()))
                    {
                        tempList2.Add(TermToString(t2));
                    }
                    tempList2.Sort();
                    string tempOut = "";
                    foreach (string s in tempList2)
                    {
                        tempOut += s + "+";
                    }
                    tempOut = tempOut.Substring(0, tempOut.Length - 1);
                    
                    tempList.Add("(" + tempOut + ")");   
                } else
                {
                    tempList.Add(char.ToString(o.GetVar()));    
                }
            }
            
            // Sorting the factor strings makes the key independent of factor order.
            tempList.Sort();
            
            foreach (string s in tempList)
            {
                output += s;
            }
            
            return output;
        }

        /// <summary>
        /// True when both products have the same factors in any order; repeated factors count, so
        /// A*A gives AA and differs from A.
        /// </summary>
        public static bool TermCompare(Term t1, Term t2)
        {
            return TermToString(t1).Equals(TermToString(t2));
        }
        
        /// <summary>
        /// Key for a single operator: a Variable gives its character, a Not or parentheses the
        /// sorted term keys of its body wrapped in '{}' or '()', and any other operator, such as a
        /// gate, the empty string. Unlike TermToString, the body's term keys are concatenated
        /// without '+'.
        /// </summary>
        public static string OperatorToString(Operator op)
        {
            string output = "";

            if (op is Variable)
            {
                output = char.ToString(op.GetVar());
            }
            else if (op is Not)
            {
                string tempOut = "";
                List<string> tempList = new List<string>();
                foreach (Term t in Parser.GetTerms(op.GetChild()))
                {
                    tempList.Add(TermToString(t));
                }
                tempList.Sort();
                foreach (string s in tempList)
                {
                    tempOut += s;
                }
                output = "{" + tempOut + "}";
            }
            else if (op is Parentheses)
            {
                string tempOut2 = "";
                List<string> tempList2 = new List<string>();
                foreach (Term t in Parser.GetTerms(op.GetChild()))
                {
                    tempList2.Add(TermToString(t));
                }
                tempList2.Sort();
                foreach (string s in tempList2)
                {
                    tempOut2 += s;
                }
                output = "(" + tempOut2 + ")";
            }

            return output;
        }
        /// <summary>
        /// Same key as TermToString, but built from any list of operators instead of a term's
        /// factors.
        /// </summary>
        public static string ListToString(List<Operator> list)
        {
            string output = "";
            List<string> tempList = new List<string>();
            foreach (Operator o in list)
            {
                if (o is Not)
                {
                    List<string> tempList2 = new List<string>();
                    foreach (Term t2 in Parser.GetTerms(o.GetChild()))
                    {
                        tempList2.Add(TermToString(t2));
                    }
                    tempList2.Sort();
                    string tempOut = "";
                    foreach (string s in tempList2)
                    {
                        tempOut += s + "+";
                    }
                    tempOut = tempOut.Substring(0, tempOut.Length - 1);
                    
                    tempList.Add("{" + tempOut + "}");  
                }
                else if (o is Parentheses)
                {
                    List<string> tempList2 = new List<string>();
                    foreach (Term t2 in Parser.GetTerms(o.GetChild()))
                    {
                        tempList2.Add(TermToString(t2));
                    }
                    tempList2.Sort();
                    string tempOut = "";
                    foreach (string s in tempList2)
                    {
                        tempOut += s + "+";
                    }
                    tempOut = tempOut.Substring(0, tempOut.Length - 1);
                    
                    tempList.Add("(" + tempOut + ")");   
                } else
                {
                    tempList.Add(char.ToString(o.GetVar()));    
                }
            }
            
            tempList.Sort();

            foreach (string s in tempList)
            {
                output += s;
            }

            return output;
        }

        /// <summary>
        /// Compares two operator lists by their keys, so factor order does not matter.
        /// </summary>
        public static bool ListCompare(List<Operator> list1, List<Operator> list2)
        {
            return ListToString(list1).Equals(ListToString(list2));
        }
        
        /// <summary>
        /// Compares two operators by key; two gates both map to the empty string and therefore
        /// compare equal.
        /// </summary>
        public static bool OperatorCompare(Operator op1, Operator op2)
        {
            return OperatorToString(op1).Equals(OperatorToString(op2));
        }
        
        /// <summary>
        /// Deletes each Not, in any term of any line, whose body is null or has size zero.
        /// </summary>
        private static void DeleteEmptyNots(Root op)
        {
            List<Operator> lines = Parser.GetLines(op);
            List<Term> terms = new List<Term>();
            foreach (Operator line in lines)
            {
                terms.AddRange(Parser.GetTerms(line));
            }

            foreach (Term t in terms)
            {
                foreach (Operator op1 in t.GetAllVariables())
                {
                    if (op1 is Not)
                    {
                        if (op1.GetChild() == null || op1.GetChild().GetSize() == 0)
                        {
                            op1.Delete();
                        }
                    }
                }
            }
        }
    }
}
