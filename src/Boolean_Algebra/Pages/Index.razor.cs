/*
 * Renders the main page of a Boolean algebra simplifier by building its render tree by hand, and
 * wires its buttons either to JavaScript calls or to the parse-and-solve pipeline. The input
 * editor is managed by JavaScript, so the keypad, Random and Share buttons only send it commands
 * through synchronous in-process interop. On Go, SolveBtnClick reads the LaTeX question and
 * LatexToInternalFormat turns it into an internal string in which braces mark negation and * marks
 * and. The Parser, Solver, TruthTable, KMap and LogicGateBuilder results are then bundled into one
 * positional list for JsFunc.RenderLatexList. A few bool and string properties decide which
 * sections are hidden and which help text shows, and a re-render after each event handler applies
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BooleanAlgebra.KMap;
using BooleanAlgebra.LogicGate;
using BooleanAlgebra.Operators.Gates;
using BooleanAlgebra.Parser;
using BooleanAlgebra.TruthTable;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Boolean_Algebra.Pages
{
    /// <summary>
    /// Route "/" makes this component the site's root page, and Layout wraps its output in
    /// MainLayout.
    /// </summary>
    [Layout(typeof(Shared.MainLayout))]
    [Route("/")]
    public class Index : ComponentBase
    {
        /// <summary>
        /// Declared but never read or written.
        /// </summary>
        private List<StepData> renderSteps;
        /// <summary>
        /// Counter for the help carousel. It is never clamped, so it can go negative or grow
        /// without limit, and every read maps it into range through mod.
        /// </summary>
        private int helpIndex;

        #region Render

        /// <summary>
        /// Sequence numbers are fixed literals because Blazor's diff matches output by them. The
        /// keypad block keeps 20 to 90 whether or not it is emitted, so the numbers after it stay
        /// the same between renders. Static markup goes in as raw strings, and only elements with
        /// handlers or bound values are opened one by one. The containers with ids such as
        /// stepList, posStepList, truthtableLocation, kmapLocation, minimalView and originalView
        /// get no children here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1 class=\"text-center main-web-width\" id=\"title\">Boolean Algebra Simplifier</h1>\r\n\r\n");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "id", "config");
            builder.AddAttribute(3, "class", "main-web-width");
            builder.AddMarkupContent(4, "\r\n    ");
            builder.OpenElement(5, "table");
            builder.AddAttribute(6, "style", "margin-bottom:4px;");
            builder.AddMarkupContent(7, "\r\n        ");
            builder.OpenElement(8, "tr");
            builder.AddMarkupContent(9, "\r\n            ");
            builder.AddMarkupContent(10, "<td style=\"width:100%\"><div id=\"question\" class=\"mathquill-input mathquill-editable\"></div></td>\r\n            ");
            builder.OpenElement(11, "td");
            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "id", "submit-btn");
            builder.AddAttribute(14, "class", "btn-primary btn");
            // The Go button runs the whole solve pipeline in SolveBtnClick. Nothing here reads the
            // editor, because the question is fetched from JavaScript inside the handler.
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SolveBtnClick));
            builder.AddContent(16, "Go");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(17, "\r\n        ");
            builder.CloseElement();
            builder.AddMarkupContent(18, "\r\n    ");
            builder.CloseElement();
            builder.AddMarkupContent(19, "\r\n");

            // on-screen keypad for mobile devices
            if (((IJSInProcessRuntime)JsRuntime).Invoke<string>("mobilecheck") == "true")
            {
                // mobilecheck is called synchronously on every render, and the keypad is built
                // only when it returns exactly the string "true". The cast to IJSInProcessRuntime
                // works only when the JS runtime runs in-process, as in Blazor WebAssembly.
                builder.AddContent(20, "        ");
                builder.OpenElement(21, "button");
                builder.AddAttribute(22, "class", "mobile-button");
                builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCharA));
                builder.AddContent(24, "A");
                builder.CloseElement();
                builder.AddMarkupContent(25, "\r\n        ");
                builder.OpenElement(26, "button");
                builder.AddAttribute(27, "class", "mobile-button");
                builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCharB));
                builder.AddContent(29, "B");
                builder.CloseElement();
                builder.AddMarkupContent(30, "\r\n        ");
                builder.OpenElement(31, "button");
                builder.AddAttribute(32, "class", "mobile-button");
                builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCharC));
                builder.AddContent(34, "C");
                builder.CloseElement();
                builder.AddMarkupContent(35, "\r\n        ");
                builder.OpenElement(36, "button");
                builder.AddAttribute(37, "class", "mobile-button");
                builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCharD));
                builder.AddContent(39, "D");
                builder.CloseElement();
                builder.AddMarkupContent(40, "\r\n        ");
                builder.OpenElement(41, "button");
                builder.AddAttribute(42, "class", "mobile-button");
                builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCharE));
                builder.AddContent(44, "E");
                builder.CloseElement();
                builder.AddMarkupContent(45, "\r\n        ");
                builder.OpenElement(46, "button");
                builder.AddAttribute(47, "class", "mobile-button");
                builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCharF));
                builder.AddContent(49, "F");
                builder.CloseElement();
                builder.AddMarkupContent(50, "\r\n        ");
                builder.OpenElement(51, "button");
                builder.AddAttribute(52, "class", "mobile-button");
                builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCharG));
                builder.AddContent(54, "G");
                builder.CloseElement();
                // The line break splits the keypad into a row of variables and a row of operators
                // and cursor keys.
                builder.AddMarkupContent(55, "<br>\r\n        ");
                builder.OpenElement(56, "button");
                builder.AddAttribute(57, "class", "mobile-button");
                builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCharNot));
                builder.AddContent(59, "!");
                builder.CloseElement();
                builder.AddMarkupContent(60, "\r\n        ");
                builder.OpenElement(61, "button");
                builder.AddAttribute(62, "class", "mobile-button");
                builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCharOr));
                builder.AddContent(64, "+");
                builder.CloseElement();
                builder.AddMarkupContent(65, "\r\n        ");
                builder.OpenElement(66, "button");
                builder.AddAttribute(67, "class", "mobile-button");
                builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCharOpenParentheses));
                builder.AddContent(69, "(");
                builder.CloseElement();
                builder.AddMarkupContent(70, "\r\n        ");
                builder.OpenElement(71, "button");
                builder.AddAttribute(72, "class", "mobile-button");
                builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddCharCloseParentheses));
                builder.AddContent(74, ")");
                builder.CloseElement();
                builder.AddMarkupContent(75, "\r\n        ");
                builder.OpenElement(76, "button");
                builder.AddAttribute(77, "class", "mobile-button");
                builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MoveCursorLeft));
                builder.AddMarkupContent(79, "←");
                builder.CloseElement();
                builder.AddMarkupContent(80, "\r\n        ");
                builder.OpenElement(81, "button");
                builder.AddAttribute(82, "class", "mobile-button");
                builder.AddAttribute(83, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MoveCursorRight));
                builder.AddMarkupContent(84, "→");
                builder.CloseElement();
                builder.AddMarkupContent(85, "\r\n        ");
                builder.OpenElement(86, "button");
                builder.AddAttribute(87, "class", "mobile-button");
                builder.AddAttribute(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, KeyBackspace));
                builder.AddContent(89, "DEL");
                builder.CloseElement();
                builder.AddMarkupContent(90, "\r\n");
            }

            builder.AddContent(91, "    ");
            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "class", "divider");
            builder.AddMarkupContent(94, "\r\n        ");
            builder.OpenElement(95, "button");
            builder.AddAttribute(96, "id", "random-btn");
            builder.AddAttribute(97, "class", "btn-primary btn");
            builder.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RandomQuestion));
            builder.AddContent(99, "Random");
            builder.CloseElement();
            builder.AddMarkupContent(100, "\r\n        ");
            builder.OpenElement(101, "button");
            builder.AddAttribute(102, "id", "share-btn");
            builder.AddAttribute(103, "class", "btn-primary btn");
            builder.AddAttribute(104, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShareQuestion));
            builder.AddContent(105, "Share");
            builder.CloseElement();
            builder.AddMarkupContent(106, "\r\n    ");
            builder.CloseElement();
            builder.AddMarkupContent(107, "\r\n    ");

            builder.OpenElement(108, "div");
            builder.AddAttribute(109, "class", "divider");
            builder.AddMarkupContent(110, "\r\n        ");
            builder.OpenElement(111, "span");
            builder.OpenElement(112, "button");
            builder.AddAttribute(113, "class", "help-btn");
            builder.AddAttribute(114, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HelpDec));
            builder.AddContent(115, "◂");
            builder.CloseElement();
            builder.OpenElement(116, "button");
            builder.AddAttribute(117, "class", "help-btn");
            builder.AddAttribute(118, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HelpInc));
            builder.AddContent(119, "▸");
            builder.CloseElement();
            builder.AddContent(120, "Help: ");
            // Shows the current help text, which starts as msg's initial value and changes only
            // through HelpInc and HelpDec.
            builder.AddContent(121, msg);
            builder.CloseElement();
            builder.AddMarkupContent(122, "\r\n    ");
            builder.CloseElement();
            builder.AddMarkupContent(123, "\r\n    ");
            builder.AddMarkupContent(124, "<div class=\"divider\">\r\n\r\n        <span id=\"answerLocation\"></span>\r\n        <br>\r\n        <span id=\"errorLocation\" style=\"color:red\"></span>\r\n    </div>\r\n\r\n");
            // Closes the config div opened at the top, so the Random/Share row, the help row and
            // the answer and error spans all sit inside config.
            builder.CloseElement();
            builder.AddMarkupContent(125, "\r\n\r\n");

            builder.OpenElement(126, "div");
            builder.AddAttribute(127, "id", "stepContainer");
            builder.AddAttribute(128, "class", "main-web-width");
            builder.AddMarkupContent(129, "\r\n    ");
            builder.AddMarkupContent(130, "<h3>Steps</h3>\r\n    ");
            builder.AddMarkupContent(131, "<div id=\"stepList\">\r\n    </div>\r\n    <hr class=\"stepsHr\">\r\n    ");
            builder.OpenElement(132, "div");
            builder.AddAttribute(133, "id", "allConvertBtn");
            builder.AddAttribute(134, "style", "margin-top:40px;cursor:pointer;");
            // The convert button is hidden by ShowPOS while the POS block below is hidden by
            // !ShowPOS. One click therefore swaps the button for the POS steps.
            builder.AddAttribute(135, "hidden", ShowPOS);
            builder.AddAttribute(136, "class", "main-web-width btn btn-primary");
            builder.AddAttribute(137, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowPOSStepsToggle));
            builder.AddContent(138, "Apply steps to convert to POS form");
            builder.CloseElement();
            builder.AddMarkupContent(139, "\r\n    ");
            builder.OpenElement(140, "div");
            builder.AddAttribute(141, "hidden", !ShowPOS);
            builder.AddMarkupContent(142, "\r\n        ");
            builder.AddMarkupContent(143, "<h3>Product of Sum Steps</h3>\r\n        ");
            builder.AddMarkupContent(144, "<div id=\"posStepList\">\r\n        </div>\r\n        <hr class=\"stepsHr\">\r\n\r\n    ");
            builder.CloseElement();
            builder.AddMarkupContent(145, "\r\n    <div id=\"ad-spot3\" style=\"width:100%;\"></div>\r\n");
            builder.CloseElement();
            builder.AddMarkupContent(146, "\r\n\r\n");

            builder.AddMarkupContent(147, "<div id=\"truthtableContainer\" class=\"main-web-width\">\r\n    <h3>Truth Table</h3>\r\n    <hr class=\"stepsHr\">\r\n    <div id=\"truthtableLocation\" class=\"truthtable\">\r\n    </div>\r\n</div>\r\n\r\n");
            builder.AddMarkupContent(148, "<div id=\"kmapContainer\" class=\"main-web-width\">\r\n    <h3>K-Map</h3>\r\n    <hr class=\"stepsHr\">\r\n    <div id=\"kmapLocation\">\r\n        <canvas id=\"kmapCanvas\" width=\"300\" height=\"200\"></canvas>\r\n    </div>\r\n</div>\r\n\r\n");

            builder.OpenElement(149, "div");
            builder.AddAttribute(150, "id", "logicgateContainer");
            builder.AddAttribute(151, "class", "main-web-width");
            builder.AddMarkupContent(152, "\r\n    ");
            builder.AddMarkupContent(153, "<h3>Logic Gate</h3>\r\n    <hr class=\"stepsHr\">\r\n    ");
            builder.OpenElement(154, "button");
            builder.AddAttribute(155, "class", "btn-primary btn");
            builder.AddAttribute(156, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewToggle));
            // The button's label names the view the user will switch to, not the one now shown.
            builder.AddContent(157, ViewToggleButtonText);
            builder.CloseElement();
            builder.AddMarkupContent(158, "\r\n    ");
            builder.OpenElement(159, "div");
            builder.AddAttribute(160, "id", "minimalView");
            // HideMinimal and HideOriginal are always set as opposites by ViewToggle, so exactly
            // one of the two logic gate views is visible.
            builder.AddAttribute(161, "hidden", HideMinimal);
            builder.AddMarkupContent(162, "\r\n    ");
            builder.CloseElement();
            builder.AddMarkupContent(163, "\r\n    ");
            builder.OpenElement(164, "div");
            builder.AddAttribute(165, "id", "originalView");
            builder.AddAttribute(166, "hidden", HideOriginal);
            builder.AddMarkupContent(167, "\r\n    ");
            builder.CloseElement();
            builder.AddMarkupContent(168, "\r\n");
            builder.CloseElement();

            builder.AddMarkupContent(169, "\r\n\r\n<br>\r\n<br>\r\n<br>\r\n<div id=\"ad-spot\" class=\"main-web-width\"></div>\r\n<div id=\"ad-spot-afil\" class=\"main-web-width\"></div>\r\n<div id=\"ad-spot2\"></div>\r\n<div id=\"ad-spot2-right\"></div>\r\n<span id=\"nord-ad-spot\"></span>\r\n<br>\r\n<br>\r\n<br>");
        }

        /// <summary>
        /// Start state: the minimal view is shown and the original is hidden, which matches the
        /// initial button text.
        /// </summary>
        private bool HideOriginal { get; set; } = true;
        private bool HideMinimal { get; set; }

        private string ViewToggleButtonText { get; set; } = "View Non-minimalized";

        /// <summary>
        /// Cycled in array order by HelpInc and HelpDec. Adding or removing entries needs no other
        /// change, because the index is reduced by the array length.
        /// </summary>
        private string[] HelpMessages = { "Press '!' to insert a 'not' gate",
            "Hover over variables in the step info to view more info (WIP)",
            "Press '+' for an 'or' gate. Eg; A+B",
            "Side by side characters represents an 'and' gate. Eg; AB+CA",
            "Select text and press '!' to Not the selection",
        };

        /// <summary>
        /// This initial text is not one of the HelpMessages entries, so it is shown only until the
        /// first arrow click. The first forward click shows entry 1, not entry 0.
        /// </summary>
        private string msg = "Press '!' to insert a Not";

        /// <summary>
        /// Flips both visibility flags together and relabels the button. The re-render after the
        /// click applies the new hidden attributes.
        /// </summary>
        private void ViewToggle()
        {
            if (HideMinimal)
            {
                HideMinimal = false;
                HideOriginal = true;
                ViewToggleButtonText = "View Non-minimalized";
            }
            else
            {
                HideMinimal = true;
                HideOriginal = false;
                ViewToggleButtonText = "View Minimalized";
            }
        }

        private bool ShowPOS { get; set; } = false;

        /// <summary>
        /// This switch goes one way only: nothing sets ShowPOS back to false, so the POS steps stay
        /// visible until the component is recreated.
        /// </summary>
        private void ShowPOSStepsToggle()
        {
            ShowPOS = true;
        }


        /// <summary>
        /// Sharing is handled entirely by JsFunc.Share, and its return value is ignored.
        /// </summary>
        public void ShareQuestion()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.Share");
        }

        /// <summary>
        /// Builds a random expression in the internal brace-and-star notation, then converts it to
        /// LaTeX for the editor.
        /// </summary>
        public void RandomQuestion()
        {
            // generates a string of length 15 to 25
            string question = "";
            // Redraws until the length is within 15 to 25. The length is counted before the
            // conversion below, so the text shown in the editor has a different length. Since a
            // plain line such as "A*B+C*D" has only 7 characters, the loop keeps going until
            // nesting or negation pushes the length into range.
            while (question.Length < 15 || question.Length > 25)
            {
                // The character set repeats A to D and adds 0 and 1, so letters are drawn more
                // often than constants.
                question = GenerateLine(2, "ABCDABCDABCD01");
            }
            // jsruntime to change katex and internal JsFunc question string
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.SetInputText", question.Replace("{", @"\overline{").Replace("*", ""));
        }

        // size is the number of vars in the term
        private string GenerateTerm(string charSet, int size)
        {
            // A new Random is created on every call, including nested calls made through
            // GenerateLine.
            Random rnd = new Random();

            string term = "";

            for (int i = 0; i < size; i++)
            {
                // rnd.Next(1, Length) picks indices 1 through Length-1, so charSet[0] itself is
                // never chosen. With this set, 'A' still appears at indices 4 and 8.
                string next_char = Char.ToString(charSet[rnd.Next(1, charSet.Length)]);

                // probability of not happening
                if (rnd.NextDouble() > 0.9)
                {
                    // Two separate draws are made. Negation happens with probability 0.1.
                    // Otherwise a second draw gives parentheses with probability 0.1, so about
                    // 0.09 overall. The two are never combined on one character.
                    next_char = Not(next_char);
                }
                // parentheses
                else if (rnd.NextDouble() > 0.9)
                {
                    // Calls back into GenerateLine with size 2, so a "variable" can be a whole
                    // parenthesised sum of products. Each level nests again only about 9 percent
                    // of the time per slot, so the recursion ends in practice.
                    next_char = Parentheses((GenerateLine(2, charSet)));
                }

                // if first character
                if (term.Length == 0)
                {
                    term = next_char;
                }
                else
                {
                    // Joins the factors with an explicit *. RandomQuestion strips the * before
                    // sending, and LatexToInternalFormat puts it back as an implicit and.
                    term += "*" + next_char;
                }
            }
            return term;
        }

        private string Not(string term)
        {
            // Braces stand for negation in the internal notation. RandomQuestion turns "{" into
            // "\overline{", and LatexToInternalFormat removes "\overline" again, leaving the
            // braces.
            return "{" + term + "}";
        }

        private string Parentheses(string term)
        {
            return "(" + term + ")";
        }

        // size is the number of terms
        private string GenerateLine(int size, string charSet)
        {
            // Builds a sum of size terms separated by '+', each term a product from GenerateTerm.
            Random rnd = new Random();

            string line = "";

            for (int i = 0; i < size; i++)
            {
                // rnd.Next(1, size) returns a value from 1 to size-1. With size 2 it always
                // returns 1, so every term has exactly 2 factors.
                int termsize = rnd.Next(1, size) + 1;

                string next_terms = GenerateTerm(charSet, termsize);
                // add a not

                // probability of not happening
                if (rnd.NextDouble() > 0.7)
                {
                    // Each whole term is negated with probability 0.3, giving forms like "{A*B}".
                    next_terms = Not(next_terms);
                }

                // if first term
                if (line == string.Empty)
                {
                    line = next_terms;
                }
                else
                {
                    line += "+" + next_terms;
                }
            }
            return line;
        }

        /// <summary>
        /// The keypad handlers each send one fixed string to the editor through
        /// JsFunc.AddCharToInput and ignore the returned string.
        /// </summary>
        public void AddCharA()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.AddCharToInput", "A");
        }

        public void AddCharB()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.AddCharToInput", "B");
        }

        public void AddCharC()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.AddCharToInput", "C");
        }

        public void AddCharD()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.AddCharToInput", "D");
        }

        public void AddCharE()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.AddCharToInput", "E");
        }

        public void AddCharF()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.AddCharToInput", "F");
        }

        public void AddCharG()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.AddCharToInput", "G");
        }


        /// <summary>
        /// Not goes through AddCmdToInput with the LaTeX command \overline instead of a literal '!'
        /// character.
        /// </summary>
        public void AddCharNot()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.AddCmdToInput", @"\overline");
        }

        public void AddCharOr()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.AddCharToInput", "+");
        }

        /// <summary>
        /// Both parentheses also use AddCmdToInput, unlike the letters and '+'.
        /// </summary>
        public void AddCharOpenParentheses()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.AddCmdToInput", "(");
        }

        public void AddCharCloseParentheses()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.AddCmdToInput", ")");
        }

        /// <summary>
        /// Cursor movement and deletion happen entirely in the JavaScript editor. No C# state
        /// changes.
        /// </summary>
        public void MoveCursorRight()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.MoveCursorRight");
        }

        public void MoveCursorLeft()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.MoveCursorLeft");
        }

        public void KeyBackspace()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.KeyBackspace");
        }

        /// <summary>
        /// firstRun is not checked, so the init function runs after every render, each time with a
        /// newly created DotNetObjectReference. JavaScript can call the JSInvokable SolveLatex
        /// through that reference.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRun)
        {
            await JsRuntime.InvokeAsync<object>("JsFunc.BooleanAlgebraPageInit", DotNetObjectReference.Create(this));
        }

        #endregion Render


        /// <summary>
        /// Turns editor LaTeX into the parser's input. It strips \overline, \left, \right and
        /// spaces, so braces alone mark negation, upper-cases the text, and inserts * wherever two
        /// operands touch. Trace for "A\overline{B}C": after stripping it is "A{B}C". 'A' is the
        /// first char, '{' follows a letter and becomes "*{", 'B' and '}' are copied, and 'C'
        /// follows '}' and becomes "*C", giving "A*{B}*C".
        /// </summary>
        private static string LatexToInternalFormat(string latex)
        {
            // Remove pointless tags
            string externalString = latex
                .Replace(@"\overline", "")
                .Replace(@"\left", "")
                .Replace(@"\right", "")
                .Replace(" ", "")
                .ToUpper();

            // This method is more or less a lexer

            string internalString = ""; // DO NOT USE STRING BUILDER
            // '-' is used only as the start marker, so any real '-' in the input would also make
            // the next letter count as a first character.
            char prev = '-'; // The char we could just add if we are at the start of the string
            foreach (char c in externalString) // Look through latex string char by char
            {
                if (!(c == '+' && prev == '+')) // Removes extra +'s
                {
                    if (Char.IsLetterOrDigit(c) && prev == '-') // If its the first char
                    {
                        internalString += c;
                    }
                    else if (Char.IsLetterOrDigit(c) && (Char.IsLetterOrDigit(prev) || prev == '}' || prev == ')')) // when two variables are neighbors, between them should placed and implicit *
                    {
                        // Example: "AB" becomes "A*B", and "(A)B" becomes "(A)*B".
                        internalString += ("*" + c);
                    }
                    // add an missing *
                    else if ((c == '{' || c == '(') && (Char.IsLetterOrDigit(prev))) // Opening braket is prev by letter, will cause implicit *
                    {
                        internalString += ("*" + c);
                    }
                    else if ((c == '{' || c == '(') && (prev == '}' || prev == ')')) // Another open is prev by close, will also cause implicit *
                    {
                        // Covers touching groups: "{A}(B)" becomes "{A}*(B)".
                        internalString += ("*" + c);
                    }
                    else // This char is not *
                    {
                        // Everything else, such as '+', '{' after '+', closing brackets and a
                        // letter after '+' or '(', is copied unchanged.
                        internalString += c;
                    }
                    // prev is updated only for kept characters. In "A++B" the second '+' is
                    // dropped and prev stays '+', so a third '+' would be dropped too.
                    prev = c;
                }
            }

            // Characters of any other kind pass through unchanged, so the parser decides whether
            // the result is valid.
            return internalString;
        }

        /// <summary>
        /// Lets JavaScript call this by name through the object reference passed in
        /// OnAfterRenderAsync.
        /// </summary>
        [JSInvokable]
        public string SolveLatex(object latex)
        {
            // latex.ToString() is called directly, so a null argument throws here.
            string internalString = LatexToInternalFormat(latex.ToString());

            Operator output = Parser.Parse(internalString);
            // The solver runs on the parsed tree, but only the converted string is returned to
            // JavaScript.
            List<StepData> steps = Solver.Solve(ref output);

            return internalString;
        }

        /// <summary>
        /// C#'s % keeps the sign of x, so adding m and taking % again gives 0 to m-1. Example:
        /// mod(-1, 5) = (-1 + 5) % 5 = 4.
        /// </summary>
        private int mod(int x, int m)
            => (x % m + m) % m; // C#'s mod operator is the remainder operator

        private void HelpInc()
        {
            // Moving forward from entry 4 of 5 gives mod(5, 5) = 0, so the carousel wraps to the
            // first message.
            helpIndex++;
            msg = HelpMessages[mod(helpIndex, HelpMessages.Length)];
        }

        private void HelpDec()
        {
            // From helpIndex 0, one step back gives -1, which mod turns into 4, the last message.
            helpIndex--;
            msg = HelpMessages[mod(helpIndex, HelpMessages.Length)];
        }

        // js runtime and csparse to convert to internal use
        // csparse program to create math steps
        // js runtime to render
        // this is the go button
        private void SolveBtnClick()
        {
            try
            {
                // Reads the editor's LaTeX synchronously, so the whole solve runs inside this
                // click handler.
                string question = ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.GetQuestion"); // gets the question from the text box

                // Only an exactly empty string stops here. Whitespace-only or otherwise invalid
                // input goes on to the parser.
                if (question == string.Empty)
                {
                    return;
                }

                // Becomes true only when a K-map is built and its simplified equation differs from
                // the solver's final step. JavaScript receives it in the sixth payload slot.
                bool needSpecialCase = false;

                string internalString = LatexToInternalFormat(question);

                // Get variables used in equation by noting any letter used
                HashSet<char> varsHash = new HashSet<char>();
                // Only letters count as variables. The constants 0 and 1 are digits, so they never
                // become columns or K-map axes.
                foreach (char c in internalString)
                {
                    if (char.IsLetter(c))
                        varsHash.Add(c);
                }
                List<char> vars = varsHash.ToList();

                // The result is cast to Root below, so Parse is expected to return a Root here.
                // Any other type throws InvalidCastException.
                Operator output = Parser.Parse(internalString);

                // Create steps using internal csparser
                LogicGateBuilder logicGateBuilder = new LogicGateBuilder();
                // This builder is loaded before Solve runs. Solve takes output by ref and may
                // replace it, so loading it first captures the parsed, unsimplified form.
                logicGateBuilder.Load((Root)output);

                // After this call, output refers to whatever Solve left in it. The truth table
                // below is built from that value.
                List<StepData> steps = Solver.Solve(ref output);

                List<string> classes = new List<string>();

                foreach (var step in steps)
                {
                    // Collects the classes of the simplification steps and the POS steps into one
                    // list, which JavaScript receives as the second payload slot.
                    classes.AddRange(step.GetClasses());
                }

                // Copying first means ConvertToPOS's by-ref changes stay on posTemp and leave
                // output as Solve left it.
                Operator posTemp = output.Copy();

                List<StepData> posSteps = Solver.ConvertToPOS(ref posTemp);

                posSteps.ForEach(step =>
                {
                    classes.AddRange(step.GetClasses());
                });

                // Each step becomes a two-element pair {Mathjax body, header}. The RenderLatexList
                // payload is positional: steps, classes, truth table HTML, K-map rectangles,
                // variables, special-case flag, first builder's nodes, second builder's nodes, POS
                // steps. Reordering it changes which value lands in each slot.
                List<string[]> lsDescription = new List<string[]>();
                foreach (var item in steps)
                {
                    lsDescription.Add(new string[] { item.ToMathjax(), item.FormatHeader() });
                }

                // Built in the same pair shape as lsDescription, but it goes in the last payload
                // slot.
                List<string[]> posLsDescription = new List<string[]>();
                foreach (var item in posSteps)
                {
                    posLsDescription.Add(new string[] { item.ToMathjax(), item.FormatHeader() });
                }

                // Create truth table using internal csparser
                TruthTable truthTable = new TruthTable((Root)output, vars);

                LogicGateBuilder originalLogicGateBuilder = new LogicGateBuilder();
                // Loaded from the final step's operator. steps.Last() throws if Solve returned no
                // steps.
                originalLogicGateBuilder.Load((Root)steps.Last().Op);

                // Stays empty when there are more than four variables, so JavaScript then receives
                // an empty rectangle list.
                List<Rectangle> kmapRectangles = new List<Rectangle>();
                // Construct a k-map

                if (vars.Count <= 4)  // no k-map above size 4 variables
                {
                    KMap map = new KMap(vars);
                    // Parsed again from the string instead of reusing output, because output may
                    // have been replaced by Solve.
                    Operator parsed = Parser.Parse(internalString);
                    map.Load((Root)parsed);
                    // Solve produces the K-map groupings, and OptimizeSelections then reduces them
                    // before they become rectangles.
                    List<Selection> selections = map.Solve();

                    // Needed since the steps are the source for the non-Minimised table/steps
                    selections = map.OptimizeSelections(selections);

                    foreach (var selection in selections)
                    {
                        // Each rectangle is built from a selection and the same vars list the map
                        // was built with, so the axes match the variable order sent to JavaScript.
                        kmapRectangles.Add(new Rectangle(selection, vars));
                    }

                    // Compares the equation built from the K-map groups with the solver's final
                    // expression, using their GetAll() lists and Solver.ListCompare.
                    if (!Solver.ListCompare(KMap.SelectionsToEquation(selections, vars).GetAll(), steps.Last().Op.GetAll()))
                    {
                        needSpecialCase = true;
                    }
                }

                ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.RenderLatexList",
                    new List<object>() {
                        lsDescription,
                        classes,
                        truthTable.ToHtml(),
                        kmapRectangles,
                        vars,
                        needSpecialCase,
                        logicGateBuilder.nodes,
                        originalLogicGateBuilder.nodes,
                        posLsDescription
                    }
                );
            }

            catch (Exception ex)
            {
                // Rethrows any failure from parsing, solving or interop, so it still reaches
                // Blazor's event handling instead of being swallowed.
                throw ex;
            }
        }

        /// <summary>
        /// Blazor sets this before the component renders. Every JS call in this class, including
        /// the synchronous ones that cast it, depends on it.
        /// </summary>
        [Inject]
        private IJSRuntime JsRuntime { get; set; }
    }
}
