/*
 * Renders one Blazor page that serves four routes, picking the heading and the order of result
 * sections from whichever route text appears in the current URI. It drives a browser-side editor
 * through synchronous JavaScript interop. When Go is pressed, SolveBtnClick reads the LaTeX the
 * user typed and rewrites it into the parser's text form. It then runs that text through the
 * parser, the solver, product-of-sums steps, a truth table, two logic-gate builders and, for at
 * most four variables, a k-map, and hands all results to one script function. Button handlers set
 * private flags that the next render reads to hide or show sections, and other handlers forward
 * on-screen key presses or generate a random expression.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BooleanAlgebra.KMap;
using BooleanAlgebra.LogicGate;
using BooleanAlgebra.Operators.Gates;
using BooleanAlgebra.Parser;
using BooleanAlgebra.TruthTable;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Text.Json;

namespace Boolean_Algebra.Pages
{
   

    /// <summary>
    /// Every route maps to this same component, and BuildRenderTree tells them apart by searching
    /// the URI for the route text. A new route must also be added to those checks, or the page
    /// renders without a title or result sections.
    /// </summary>
    [Route("/expression_to_logic_circuit")]
    [Route("/expression_to_kmap")]
    [Route("/expression_to_simplified")]
    [Route("/expression_to_truth_table")]
    [Layout(typeof(Boolean_Algebra.Shared.MainLayout))]
    public class ExpressionSEO : ComponentBase
    {
        /// <summary>
        /// Mostly used through IJSInProcessRuntime casts for synchronous calls, which only work
        /// when the JavaScript runtime is in-process, as in Blazor WebAssembly.
        /// </summary>
        [Inject]
        IJSRuntime JsRuntime { get; set; }

        [Inject]
        NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// HideMinimal and HideOriginal start opposite, and ViewToggle keeps them opposite, so
        /// exactly one of the minimalView and originalView containers is visible.
        /// </summary>
        private bool HideMinimal { get; set; } = true;
        private bool HideOriginal { get; set; }

        /// <summary>
        /// Only ever set to true in this class, so once the other conversions are revealed, the
        /// reveal button stays hidden for the life of the component.
        /// </summary>
        private bool ShowAllConverts { get; set; }
        private void ShowAllConvertsToggle()
        {
            ShowAllConverts = true;
        }

        /// <summary>
        /// Label of the logic-gate toggle. It names the view the button switches to, not the view
        /// currently shown.
        /// </summary>
        private string ViewToggleButtonText { get; set; } = "View Minimalized";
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

        /// <summary>
        /// Like ShowAllConverts, this is only ever set to true here. It reveals the product-of-sums
        /// step block and hides the button that asked for it.
        /// </summary>
        private bool ShowPOS { get; set; }
        private void ShowPOSStepsToggle()
        {
            ShowPOS = true;
        }

        /// <summary>
        /// Sequence numbers at this level are fixed per call site. Helpers open a region at the
        /// number they are given, so their inner numbering restarts at zero and cannot collide with
        /// this method's numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // At most one title is added, and a URI matching none of the four route texts gets no
            // heading.
            if (NavigationManager.Uri.Contains("expression_to_logic_circuit"))
            {
                AddTitle(builder, 0, "Boolean Expression To Logic Circuit",
                    "Input a boolean expression to generate a logic circuit diagram. View the logic circuit as simplified or as the inputted boolean expression.");
            }
            else if (NavigationManager.Uri.Contains("expression_to_simplified"))
            {
                AddTitle(builder, 1, "Boolean Expression To Simplified",
                    "Input a boolean expression to generate a simplification solution with steps.");
            }
            else if (NavigationManager.Uri.Contains("expression_to_kmap"))
            {
                AddTitle(builder, 2, "Boolean Expression To KMap",
                    "Input a boolean expression to generate a k-map. Hover over the rectangles to view the expression equivalent. Supports up to 4 variables");
            }
            else if (NavigationManager.Uri.Contains("expression_to_truth_table"))
            {
                AddTitle(builder, 3, "Boolean Expression To Truth Table",
                    "Input a boolean expression to generate a truth table. ");
            }

            // The config div holds the editor, the Go button, the optional mobile keypad, the
            // random and share buttons, help, and the answer area. It is closed again only after
            // the answer area.
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "id", "config");
            builder.AddAttribute(6, "class", "main-web-width");

            builder.OpenElement(7, "table");
            builder.AddAttribute(8, "style", "margin-bottom:4px;");
            builder.OpenElement(9, "tr");
            // The question div is emitted as empty raw markup with no Blazor bindings, so its
            // contents come only from script.
            builder.AddMarkupContent(10, "<td style=\"width:100%\"><div id=\"question\" class=\"mathquill-input mathquill-editable\"></div></td>");
            builder.OpenElement(11, "td");
            AddButton(builder, 12, "submit-btn", "btn-primary btn", SolveBtnClick, "Go");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Asks script synchronously whether the device counts as mobile, and only the exact
            // string true shows the on-screen keypad. Each keypad button calls a handler that
            // forwards a character or cursor command to the editor.
            if (((IJSInProcessRuntime)JsRuntime).Invoke<string>("mobilecheck") == "true")
            {
                AddMobileKey(builder, 13, "A", AddCharA);
                AddMobileKey(builder, 14, "B", AddCharB);
                AddMobileKey(builder, 15, "C", AddCharC);
                AddMobileKey(builder, 16, "D", AddCharD);
                AddMobileKey(builder, 17, "E", AddCharE);
                AddMobileKey(builder, 18, "F", AddCharF);
                AddMobileKey(builder, 19, "G", AddCharG);
                builder.AddMarkupContent(20, "<br>");
                AddMobileKey(builder, 21, "!", AddCharNot);
                AddMobileKey(builder, 22, "+", AddCharOr);
                AddMobileKey(builder, 23, "(", AddCharOpenParentheses);
                AddMobileKey(builder, 24, ")", AddCharCloseParentheses);
                AddMobileKey(builder, 25, "←", MoveCursorLeft);
                AddMobileKey(builder, 26, "→", MoveCursorRight);
                AddMobileKey(builder, 27, "DEL", KeyBackspace);
            }

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "divider");
            AddButton(builder, 30, "random-btn", "btn-primary btn", RandomQuestion, "Random");
            builder.AddContent(31, " ");
            AddButton(builder, 32, "share-btn", "btn-primary btn", ShareQuestion, "Share");
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "divider");
            builder.OpenElement(35, "span");
            AddButton(builder, 36, null, "help-btn", HelpDec, "◂");
            AddButton(builder, 37, null, "help-btn", HelpInc, "▸");
            builder.AddContent(38, "Help: ");
            // msg starts as a hint that is not among HelpMessages and is replaced by the first
            // arrow press.
            builder.AddContent(39, msg);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(40, "div");
            // The answer and error spans are rendered on every route but visible only on the
            // simplification route.
            builder.AddAttribute(41, "hidden", !NavigationManager.Uri.Contains("expression_to_simplified"));
            builder.AddAttribute(42, "class", "divider");
            builder.AddMarkupContent(43, "<span id=\"answerLocation\"></span><br><span id=\"errorLocation\" style=\"color:red\"></span>");
            builder.CloseElement();

            builder.CloseElement();

            // The route's own section is rendered first, and the other three go behind the Show
            // Other Conversions button. The name list passed beside them is only the button label,
            // so it has to be kept in step with the fragments by hand.
            if (NavigationManager.Uri.Contains("expression_to_logic_circuit"))
            {
                AddConversions(builder, 44, LogicGateSection, "K-Map, Simplification, Truth Table",
                    StepsSection, TruthTableSection, KMapSection);
            }
            else if (NavigationManager.Uri.Contains("expression_to_simplified"))
            {
                AddConversions(builder, 45, StepsSection, "K-Map, Logic Gate, Truth Table",
                    TruthTableSection, KMapSection, LogicGateSection);
            }
            else if (NavigationManager.Uri.Contains("expression_to_kmap"))
            {
                AddConversions(builder, 46, KMapSection, "Simplification, Logic Gate, Truth Table",
                    StepsSection, TruthTableSection, LogicGateSection);
            }
            else if (NavigationManager.Uri.Contains("expression_to_truth_table"))
            {
                AddConversions(builder, 47, TruthTableSection, "K-Map, Logic Gate, Simplification",
                    StepsSection, KMapSection, LogicGateSection);
            }

            // Empty containers identified by id; nothing in this class writes into them.
            builder.AddMarkupContent(48, "<br><br><br>"
                + "<div id=\"ad-spot\" class=\"main-web-width\"></div>"
                + "<div id=\"ad-spot-afil\" class=\"main-web-width\"></div>"
                + "<div id=\"ad-spot2\"></div>"
                + "<span id=\"nord-ad-spot\"></span>"
                + "<br><br><br>");
        }

        /// <summary>
        /// Wraps heading and description in a region at the caller's sequence number, so inner
        /// numbers 0 and 1 stay distinct across the four title branches.
        /// </summary>
        private static void AddTitle(RenderTreeBuilder builder, int sequence, string title, string description)
        {
            builder.OpenRegion(sequence);
            builder.AddMarkupContent(0, "<h1 class=\"text-center main-web-width\" style=\"font-size: 2rem;\" id=\"title\">" + title + "</h1>");
            builder.AddMarkupContent(1, "<p class=\"text-center main-web-width\">" + description + "</p>");
            builder.CloseRegion();
        }

        /// <summary>
        /// A null id leaves the id attribute out entirely. The Action is wrapped in an
        /// EventCallback bound to this component, so the component re-renders after the handler
        /// runs and any flag the handler changed takes effect.
        /// </summary>
        private void AddButton(RenderTreeBuilder builder, int sequence, string id, string cssClass, Action onClick, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            if (id != null)
            {
                builder.AddAttribute(1, "id", id);
            }
            builder.AddAttribute(2, "class", cssClass);
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddContent(4, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds a trailing space after each key so the inline buttons are spaced apart.
        /// </summary>
        private void AddMobileKey(RenderTreeBuilder builder, int sequence, string label, Action press)
        {
            builder.OpenRegion(sequence);
            AddButton(builder, 0, null, "mobile-button", press, label);
            builder.AddContent(1, " ");
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders primary, then a reveal button that is hidden once ShowAllConverts is true, then
        /// a container of the others in the order given, hidden until then. On the k-map route, for
        /// example, the k-map shows first, and after the click the steps, truth table and logic
        /// gate follow in that order.
        /// </summary>
        private void AddConversions(RenderTreeBuilder builder, int sequence, RenderFragment primary, string otherNames, params RenderFragment[] others)
        {
            builder.OpenRegion(sequence);
            builder.AddContent(0, primary);

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "id", "allConvertBtn");
            builder.AddAttribute(3, "style", "margin-top:40px;cursor:pointer;");
            builder.AddAttribute(4, "hidden", ShowAllConverts);
            builder.AddAttribute(5, "class", "main-web-width btn btn-primary");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ShowAllConvertsToggle)));
            builder.AddContent(7, "Show Other Conversions (" + otherNames + ")");
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "hidden", !ShowAllConverts);
            foreach (RenderFragment other in others)
            {
                builder.AddContent(10, other);
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// stepList and posStepList are left empty here, and nothing in this class writes into
        /// them.
        /// </summary>
        private void StepsSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "stepContainer");
            builder.AddAttribute(2, "class", "main-web-width");
            builder.AddMarkupContent(3, "<h3>Steps</h3><div id=\"stepList\"></div><hr class=\"stepsHr\">");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "style", "margin-top:40px;cursor:pointer;display:block;");
            // The POS button and the POS block are both driven by ShowPOS, so one click hides the
            // button and shows the block together.
            builder.AddAttribute(6, "hidden", ShowPOS);
            builder.AddAttribute(7, "class", "main-web-width btn btn-primary");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ShowPOSStepsToggle)));
            builder.AddContent(9, "Apply steps to convert to POS form");
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "hidden", !ShowPOS);
            builder.AddMarkupContent(12, "<h3>Product of Sum Steps</h3><div id=\"posStepList\"></div><hr class=\"stepsHr\">");
            builder.CloseElement();

            builder.AddMarkupContent(13, "<div id=\"ad-spot3\" style=\"width:100%;\"></div>");
            builder.CloseElement();
        }

        /// <summary>
        /// Fixed markup that no field affects, so it renders the same on every pass.
        /// </summary>
        private void TruthTableSection(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div id=\"truthtableContainer\" class=\"main-web-width\">"
                + "<h3>Truth Table</h3><hr class=\"stepsHr\">"
                + "<div id=\"truthtableLocation\" class=\"truthtable\"></div>"
                + "</div>");
        }

        /// <summary>
        /// The canvas starts at 300 by 200 pixels; this class only creates it and never draws on
        /// it.
        /// </summary>
        private void KMapSection(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div id=\"kmapContainer\" class=\"main-web-width\">"
                + "<h3>K-Map</h3><hr class=\"stepsHr\">"
                + "<div id=\"kmapLocation\"><canvas id=\"kmapCanvas\" width=\"300\" height=\"200\"></canvas></div>"
                + "</div>");
        }

        /// <summary>
        /// The toggle's label and both containers' hidden flags come from ViewToggle's state, so
        /// one click swaps both the visible container and the label.
        /// </summary>
        private void LogicGateSection(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", "logicgateContainer");
            builder.AddAttribute(2, "class", "main-web-width");
            builder.AddMarkupContent(3, "<h3>Logic Gate</h3><hr class=\"stepsHr\">");
            AddButton(builder, 4, null, "btn-primary btn", ViewToggle, ViewToggleButtonText);

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "id", "minimalView");
            builder.AddAttribute(7, "hidden", HideMinimal);
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "id", "originalView");
            builder.AddAttribute(10, "hidden", HideOriginal);
            builder.CloseElement();

            builder.CloseElement();
        }

        public void ShareQuestion()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.Share");
        }
        /// <summary>
        /// Regenerates until the expression has 15 to 25 characters in internal form, then converts
        /// it for the editor. Each { becomes the start of an overline group, and the * marks are
        /// dropped because side-by-side letters already mean AND there.
        /// </summary>
        public void RandomQuestion()
        {
            string line = "";
            while (line.Length < 15 || line.Length > 25)
            {
                // With size 2, a line always has two terms. GenerateLine gives every term
                // random.Next(1, 2) + 1 = 2 factors, so a plain line looks like A*B+{C*D}, and NOT
                // groups or parentheses lengthen it.
                line = GenerateLine(2, "ABCDABCDABCD01");
            }
      
            ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.SetInputText", line.Replace("{", "\\overline{").Replace("*", ""));
        }

        /// <summary>
        /// Joins size factors with *. A factor becomes a NOT group with probability about 0.1,
        /// otherwise a parenthesised nested line with about 0.9 × 0.1 = 0.09, and otherwise stays a
        /// single character. A nested line can nest again, so the depth is random but each deeper
        /// level is less likely.
        /// </summary>
        private string GenerateTerm(string charSet, int size)
        {
            StringBuilder sb = new StringBuilder();
            Random random = new System.Random();

            for (int i = 0; i < size; i++)
            {
                string chr = char.ToString(charSet[random.Next(1, charSet.Length)]);
                if (random.NextDouble() > 0.9)
                {
                    chr = Not(chr);
                }
                else if (random.NextDouble() > 0.9)
                {
                    chr = Parentheses(GenerateLine(2, charSet));
                }
                if (sb.Length == 0)
                {
                    sb.Append(chr);
                }
                else
                {
                    sb.Append("*" + chr);
                }

            }
            return sb.ToString();

        }
        /// <summary>
        /// Braces stand for negation in the text this class generates; LatexToInternalFormat
        /// likewise leaves braces in place after stripping \overline.
        /// </summary>
        private string Not(string term)
        {
            return "{" + term + "}";
        }
        private string Parentheses(string term)
        {
            return "(" + term + ")";
        }
        /// <summary>
        /// Joins size terms with +, negating a whole term with probability about 0.3.
        /// </summary>
        private string GenerateLine(int size, string charSet)
        {
            StringBuilder sb = new StringBuilder();
            Random random = new Random();
            for (int i = 0; i < size; i++)
            {
                int termSize = random.Next(1, size) + 1;
                string term = GenerateTerm(charSet, termSize);
                if (random.NextDouble() > 0.7)
                {
                    term = Not(term);
                }

                if (sb.ToString() == string.Empty)
                {
                    sb.Append(term);
                }
                else
                {
                    sb.Append("+" + term);
                }

            }
            return sb.ToString();
        }

        /// <summary>
        /// Each key handler forwards a fixed string to the editor through script and ignores the
        /// result. The NOT key and the parentheses use AddCmdToInput instead of AddCharToInput.
        /// </summary>
        public void AddCharA()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.AddCharToInput", "A");
        }

        public void AddCharB()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.AddCharToInput", "B");
        }

        public void AddCharC()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.AddCharToInput", "C");
        }

        public void AddCharD()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.AddCharToInput", "D");
        }

        public void AddCharE()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.AddCharToInput", "E");
        }

        public void AddCharF()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.AddCharToInput", "F");
        }

        public void AddCharG()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.AddCharToInput", "G");
        }

        public void AddCharNot()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.AddCmdToInput", @"\overline");
        }

        public void AddCharOr()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.AddCharToInput", "+");
        }

        public void AddCharOpenParentheses()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.AddCmdToInput", "(");
        }

        public void AddCharCloseParentheses()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.AddCmdToInput", ")");
        }

        public void MoveCursorRight()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.MoveCursorRight");
        }

        public void MoveCursorLeft()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.MoveCursorLeft");
        }

        public void KeyBackspace()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.KeyBackspace");
        }

        /// <summary>
        /// Cycled by HelpInc and HelpDec, which wrap the index through mod, so any number of
        /// presses in either direction stays in range.
        /// </summary>
        private string[] HelpMessages =
        {
            @"Press '!' to insert a 'NOT' gate",
            @"Press '+' for an 'OR' gate. Eg; A+B",
            @"Side by side characters represents an 'AND' gate. Eg; AB+CA",
            @"Select text and press '!' to Not the selection",
        };
        private string msg = "Press '!' to insert a Not";
        /// <summary>
        /// Unbounded counter; only its value mod the message count is ever used.
        /// </summary>
        private int helpIndex;

        /// <summary>
        /// Runs after every render, not only the first, each time passing a new
        /// DotNetObjectReference. That reference is what lets script call SolveLatex on this
        /// instance.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRun)
        {
            await JsRuntime.InvokeAsync<object>("JsFunc.BooleanAlgebraPageInit", DotNetObjectReference.Create(this));
        }

        /// <summary>
        /// Turns editor LaTeX into the parser's text form. It removes \overline, \left, \right and
        /// spaces and upper-cases the rest, so \overline{a} becomes {A}, then inserts * wherever
        /// two operands touch. For AB+\overline{C}D, stripping gives AB+{C}D. A follows the start
        /// marker and is copied, B follows a letter and becomes *B, then +, {, C and } are copied,
        /// and D follows } and becomes *D, giving A*B+{C}*D.
        /// </summary>
        private static string LatexToInternalFormat(string latex)
        {
            string updated = latex.Replace(@"\overline", "").Replace(@"\left", "").Replace(@"\right", "").Replace(" ", "").ToUpper();
            string internalString = "";
            // '-' serves as the start marker, so the first character never gets a * in front of
            // it.
            char prev = '-';
            foreach (char current in updated)
            {
                // A skipped + leaves prev at +, so a run of any length collapses to one +.
                if (current == '+' && prev == '+') continue;

                if (Char.IsLetterOrDigit(current) && prev == '-')
                {
                    internalString += current.ToString();
                }
                else if ((Char.IsLetterOrDigit(current) && (Char.IsLetterOrDigit(prev) || prev == '}' || prev == ')')) ||
                    ((current == '{' || current == '(') && Char.IsLetterOrDigit(prev)) ||
                    ((current == '{' || current == '(') && (prev == '}' || prev == ')')))
                {
                    internalString += "*" + current.ToString(); // add multiplication operator
                }
                else
                {
                    internalString += current.ToString();
                }
                prev = current;
            }

            return internalString;
        }

        /// <summary>
        /// Callable from script under the name SolveLatex. It parses and solves the converted text
        /// but returns only that converted string.
        /// </summary>
        [JSInvokable("SolveLatex")]
        public string SolveLatex(object latex)
        {
            string internalString = LatexToInternalFormat(latex.ToString());
            Operator op = Parser.Parse(internalString);
            List<StepData> steps = Solver.Solve(ref op);
            return internalString;
        }

        /// <summary>
        /// A remainder that is never negative for positive m, unlike %. For example, mod(-1, 4) =
        /// (-1 % 4 + 4) % 4 = 3, so pressing back from index 0 lands on the last message.
        /// </summary>
        private int mod(int x, int m)
        {
            return (x % m + m) % m;
        }


        private void HelpInc()
        {
            helpIndex++;
            msg = HelpMessages[mod(helpIndex, HelpMessages.Length)];
        }

        private void HelpDec()
        {
            helpIndex--;
            msg = HelpMessages[mod(helpIndex, HelpMessages.Length)];

        }

        /// <summary>
        /// Runs the whole pipeline for Go, and an empty editor returns at once. The results go to
        /// JsFunc.RenderLatexList as one positional list of nine entries, so reordering that list
        /// changes what each script slot receives.
        /// </summary>
        private void SolveBtnClick()
        {
            try
            {
                string question = ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.GetQuestion");
                if (question == "") { return; }

                bool mismatch = false;

                string internalString = LatexToInternalFormat(question);

                // Variables are the distinct letters of the converted text. Digits are not
                // letters, so the constants 0 and 1 never become variables.
                HashSet<char> vars = new HashSet<char>();
                foreach (char chr in internalString)
                {
                    if (Char.IsLetter(chr))
                    {
                        vars.Add(chr);
                    }
                }

                List<char> varList = vars.ToList();

                Operator op = Parser.Parse(internalString);

                // The original diagram is built before Solve, which takes op by ref and can
                // replace it, so this builder sees the expression as typed.
                LogicGateBuilder originalBuilder = new LogicGateBuilder();
                originalBuilder.Load(op);

                List<StepData> steps = Solver.Solve(ref op);

                // The CSS classes from the solver steps and the POS steps are gathered into one
                // list.
                List<string> classes = new List<string>();
                foreach (StepData step in steps)
                {
                    classes.AddRange(step.GetClasses());
                }

                // The POS conversion works on a copy, so op keeps the result of Solve for the
                // truth table below.
                var POSOp = op.Copy();
                var POSSteps = Solver.ConvertToPOS(ref POSOp);
                POSSteps.ForEach(step =>
                {
                    classes.AddRange(step.GetClasses());
                });

                // Each step becomes a pair of its MathJax body and its header, kept in step order.
                List<string[]> mathSteps = new List<string[]>();
                foreach (StepData step in steps)
                {
                    mathSteps.Add(new[] { step.ToMathjax(), step.FormatHeader() });
                }

                List<string[]> posMathSteps = new List<string[]>();
                foreach (StepData step in POSSteps)
                {
                    posMathSteps.Add(new[] { step.ToMathjax(), step.FormatHeader() });
                }

                TruthTable table = new TruthTable(op, varList);

                LogicGateBuilder logicGateBuilder = new LogicGateBuilder();
                // The simplified diagram comes from the last step's operator. steps must be
                // non-empty here, since Last throws on an empty list.
                logicGateBuilder.Load(steps.Last().Op);

                List<Rectangle> rectangleSelection = new List<Rectangle>();
                // The k-map is built only for four variables or fewer; with more,
                // rectangleSelection stays empty and mismatch stays false.
                if (varList.Count <= 4)
                {
                    KMap kMap = new KMap(varList);
                    // need to intialize inside because it somehow chagnes steps for the canvas operator
                    Operator op2 = Parser.Parse(internalString);
                    kMap.Load(op2);
                    List<Selection> selections = kMap.Solve();
                    selections = kMap.OptimizeSelections(selections);

                    foreach (Selection s in selections)
                    {
                        rectangleSelection.Add(new Rectangle(s, varList));
                    }

                    // mismatch is set when Solver.ListCompare finds that the equation read from
                    // the k-map selections and the last solver step differ over their GetAll
                    // results. The flag is sent to script alongside the other results.
                    if (!Solver.ListCompare(KMap.SelectionsToEquation(selections, varList).GetAll(), steps.Last().Op.GetAll()))
                    {
                        mismatch = true;
                    }
                }


                ((IJSInProcessRuntime)JsRuntime).Invoke<String>("JsFunc.RenderLatexList", new List<dynamic>()
                {
                mathSteps, classes,
                table.ToHtml(),
                rectangleSelection,
                varList,
                mismatch,
                originalBuilder.nodes,
                logicGateBuilder.nodes,
                posMathSteps
                });
            }
            catch (Exception e)
            {
                // Any failure is rethrown, so this method never writes it into the page's error
                // span.
                throw e;
            }
        }
    }
}
