/*
 * Represents one step of a simplification: a rule code plus the expression, a Root chain, produced
 * by the step. It renders an HTML/MathJax heading in which Format, a '|'-separated token list,
 * gives each variable token a class name built from UUID, a running number and the equation side,
 * the same shape as Tag.ToString. GetClasses returns those names in the same order, and ToMathjax
 * renders the expression with class names taken from the operators' tags.
 */
using BooleanAlgebra.Operators;
using BooleanAlgebra.Operators.Gates;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BooleanAlgebra.Parser
{
    [Serializable]
    public class StepData
    {
        /// <summary>
        /// Expression after this step; ToMathjax expects a Root here.
        /// </summary>
        public Operator Op { get; set; }

        public string UUID { get; set; }

        /// <summary>
        /// Optional token string such as "A|+|{B}|=|C"; when null, the header shows the plain code
        /// text.
        /// </summary>
        public string? Format { get; set; } = null;

        /// <summary>
        /// Rule name; it picks the heading prefix and is shown in the header and in ToString.
        /// </summary>
        private String code;

        public StepData(string code, Operator op)
        {
            this.Op = op;

            this.code = code;
        }

        /// <summary>
        /// Maps a rule code to the wording shown before it; unknown codes get an empty prefix.
        /// </summary>
        private string GetFrontText()
        {
            switch (code)
            {
                case "Start":
                    return "";
                case "Consensus":
                    return "Apply: ";
                case "Demorgan Theorm":
                    return "Apply: ";
                case "A+0=A":
                    return "Apply the Identity Law: ";
                case "A+1=1":
                    return "Apply the Identity Law: ";
                case "A*0=0":
                    return "Apply the Identity Law: ";
                case "A*1=A":
                    return "Apply the Identity Law: ";
                case "A+A=A":
                    return "Apply the Idempotent Law: ";
                case "A+{A}=1":
                    return "Apply the Complement Law: ";
                case "A*{A}=0":
                    return "Apply the Complement Law: ";
                case "A*A=A":
                    return "Apply the Idempotent Law: ";
                case "{{A}}=A":
                    return "Apply the Involution Law: ";
                case "A+A*B=A":
                    return "Apply the Absorption Law: ";
                case "A*B+{A}=B+{A}":
                    return "Apply the Absorption Law: ";
                case "{A}*B+A=B+A":
                    return "Apply the Absorption Law: ";
                case "{1}=0":
                    return "Apply rule: ";
                case "{0}=1":
                    return "Apply rule: ";
                case "Distribution":
                    return "Apply: ";
                case "A*B+A*C=A*(B+C)":
                    return "Apply the Distributive Law: ";
                default:
                    return "";
            }
        }

        private string FormatString()
        {
            return Parser.FormatBoolean(Op);
        }

        public string FormatHeader()
        {
            if (Format == null)
            {
                // With a UUID but no Format, the whole code text gets one class, the UUID followed
                // by "_event".
                if (UUID != null)
                    return "<span class=>" + GetFrontText() + "</span><span><span class='step-head " + UUID + "_event'>" + code + "</span></span>";

                return "<span>" + GetFrontText() + "</span><span>" + code + "</span>";
            }

            string res = "<span>" + GetFrontText() + "</span><div class='step-head step-data'>";
            Tag.EquationSide eq = Tag.EquationSide.Left;
            int varUUID = 0;
            // Letter/digit tokens and '{' tokens of three or more characters are variables that
            // each take the next number; '=' switches to the right side; '+', '*(' and ')' become
            // '+', '(' and ')'; any other token is dropped. E.g. with UUID "u", "A|=|B" gives the
            // classes u1Left_event and u2Right_event.
            foreach (string form in Format.Split('|'))
            {
                if (form.All(Char.IsLetterOrDigit) || (form.StartsWith("{") && form.Length >= 3))
                {
                    varUUID++;
                    string uuidTag = UUID + varUUID + eq.ToString();

                    if (form.All(Char.IsLetterOrDigit))
                        res += "\\class{" + uuidTag + "_event}{" + form + "}";
                    else if (form.StartsWith("{") && form.Length >= 3)
                    {
                        // Every '{' becomes \overline{, so {B} renders as B with a bar over it.
                        string edited = form.Replace("{", "\\overline{");
                        res += "\\class{" + uuidTag + "_event}{" + edited + "}";
                    }
                }
                else if (form == "=")
                {
                    eq = Tag.EquationSide.Right;
                    // Closes the left side's div and opens a new one, so the output has one div
                    // per side.
                    res += "</div>&nbsp;=&nbsp;<div class='step-head step-data'>";
                }
                else if (form == "+")
                {
                    res += "+";
                }
                else if (form == "*(")
                {
                    res += "(";
                }
                else if (form == ")")
                {
                    res += ")";
                }
            }
            res += "</div>";
            return res;
        }

        /// <summary>
        /// Returns the class names FormatHeader assigns, without the "_event" suffix and in the
        /// same order; with no Format it is just the UUID, and with no UUID the list is empty.
        /// </summary>
        public List<string> GetClasses()
        {
            List<string> res = new();
            Tag.EquationSide eq = Tag.EquationSide.Left;
            int varUUID = 0;

            if (Format == null && UUID != null)
            {
                res.Add(UUID);
                return res;
            }

            if (UUID == null) return res;

            foreach (string form in Format.Split('|'))
            {
                if (form.All(Char.IsLetterOrDigit) || (form.StartsWith("{") && form.Length >= 3))
                {
                    varUUID++;
                    string uuidTag = UUID + varUUID + eq.ToString();
                    res.Add(uuidTag);
                }
                else if (form == "=")
                {
                    eq = Tag.EquationSide.Right;
                }
            }
            return res;
        }

        public string ToMathjax()
        {
            string res = "";

            // And gates render as nothing, so products appear as adjacent letters.
            foreach (Operator op in (Op as Root).GetAll())
            {
                res += ToMathjax(op);
            }

            return res;
        }

        /// <summary>
        /// A tagged node is wrapped in \class{...}{...}, whose name is all its tag strings joined
        /// with no separator; nested contents are rendered through the Root overload.
        /// </summary>
        private string ToMathjax(Operator selectedOp)
        {
            string res = "";
            List<Tag> tags = selectedOp.GetTags();
            if (selectedOp is Variable)
            {
                if (tags.Count == 0)
                {
                    res += selectedOp.GetVar().ToString();
                }
                else
                {
                    string add = "";
                    // E.g. tags rendering as "u1Left" and "v" give \class{u1Leftv}{A}.
                    add += "\\class{" + tags.Aggregate("", (a, b) => a.ToString() + b.ToString()) + "}{";
                    add += selectedOp.GetVar().ToString();
                    add += "}";

                    res += add;
                }
            }
            else if (selectedOp is Parentheses)
            {
                if (tags.Count == 0)
                {
                    res += "(" + ToMathjax(selectedOp.GetChild() as Root) + ")";
                }
                else
                {
                    string add = "";
                    add += "\\class{" + tags.Aggregate("", (a, b) => a.ToString() + b.ToString()) + "}{";
                    add += "(" + ToMathjax(selectedOp.GetChild() as Root) + ")";
                    add += "}";

                    res += add;
                }
            }
            else if (selectedOp is Not)
            {
                if (tags.Count == 0)
                {
                    res += "\\overline{" + ToMathjax(selectedOp.GetChild() as Root) + "}";
                }
                else
                {
                    string add = "";
                    add += "\\class{" + tags.Aggregate("", (a, b) => a.ToString() + b.ToString()) + "}{";
                    add += "\\overline{" + ToMathjax(selectedOp.GetChild() as Root) + "}";
                    add += "}";
                    res += add;
                }
            }
            else if (selectedOp is Or)
            {
                res += "+";
            }

            return res;
        }

        /// <summary>
        /// Renders the nodes after the Root; Parentheses and Not pass their child here, so the Root
        /// itself adds no text.
        /// </summary>
        private string ToMathjax(Root line)
        {
            string res = "";

            foreach (Operator op in line.GetAll())
            {
                res += ToMathjax(op);
            }

            return res;
        }

        public override string ToString()
        {
            // The code followed by the expression as Parser.FormatBoolean prints it.
            return code + ": " + FormatString();
        }

    }
}
