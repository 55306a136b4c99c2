/*
 * Renders the KMap conversion pages and answers KMap and expression solve requests coming from
 * JavaScript. BuildRenderTree picks the ConversionPage whose route appears in the current URI. It
 * shows that page's main result fragment and keeps the other three hidden behind a button until
 * ShowAllConvertsToggle sets ShowAllConverts. After the first render the page calls
 * JsFunc.KMapPageInit; from then on the browser calls SolveKmap with a JSON KMap configuration,
 * which is minimized into rectangles and returned as LaTeX, an HTML truth table and logic-gate
 * nodes. SolveBtnClick and SolveLatex start instead from a LaTeX question, which
 * LatexToInternalFormat rewrites into the parser's form, where '{...}' marks NOT and '*' marks
 * AND.
 */
using Boolean_Algebra.Components;
using BooleanAlgebra.KMap;
using BooleanAlgebra.LogicGate;
using BooleanAlgebra.Operators.Gates;
using BooleanAlgebra.Parser;
using BooleanAlgebra.TruthTable;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using static Boolean_Algebra.Components.KMapResult;

namespace Boolean_Algebra.Pages
{
    /// <summary>
    /// One component serves all four routes; the content that differs between them comes from the
    /// ConversionPages entry matched against the URI at render time.
    /// </summary>
    [Layout(typeof(Shared.MainLayout))]
    [Route("/kmap_to_truth_table")]
    [Route("/kmap_to_logic_circuit")]
    [Route("/kmap_to_simplified")]
    [Route("/kmap_to_expression")]
    public class KMapSEO : ComponentBase
    {
        /// <summary>
        /// Static text for one route: the heading, the fragment shown first and the remaining
        /// fragments revealed by the button.
        /// </summary>
        private class ConversionPage
        {
            /// <summary>
            /// Matched with a substring test against the full URI, so it carries no leading slash.
            /// </summary>
            public string Route { get; set; }
            public string Title { get; set; }
            public string Description { get; set; }
            /// <summary>
            /// HTML fragment appended right after SolutionHeader.
            /// </summary>
            public string Result { get; set; }
            public string ButtonText { get; set; }
            /// <summary>
            /// Fragments rendered behind the button, each preceded by StepsDivider; together with
            /// Result they make up all four output fragments.
            /// </summary>
            public string[] OtherResults { get; set; }
        }

        /// <summary>
        /// The output fragments below are raw HTML with empty, id-tagged elements; nothing in this
        /// class writes into them.
        /// </summary>
        private const string SolutionHeader = "<h2 class=\"text-center\">Solution</h2>\r\n<hr class=\"stepsHr\">\r\n";
        private const string StepsDivider = "<hr class=\"stepsHr\">\r\n";
        private const string KMapOutput = "<h3>KMap</h3>\r\n<span id=\"answerLocation\">\r\n    <canvas width=\"300\" height=\"200\" id=\"kmapOutput\"></canvas>\r\n</span>\r\n";
        private const string AlgebraOutput = "<h3>Boolean Algebra</h3>\r\n<span class=\"step-data\" id=\"kmapAlgebraAnswer\"></span>\r\n";
        private const string TruthTableOutput = "<h3>Truth Table</h3>\r\n<div id=\"truthtableLocation\" class=\"truthtable\">\r\n</div>\r\n";
        private const string LogicGateOutput = "<h3>Logic Gate</h3>\r\n<span id=\"logicgateLocation\">\r\n\r\n</span>\r\n";

        /// <summary>
        /// Every route in the class attributes has exactly one entry here; a URI that matches none
        /// renders only the input controls.
        /// </summary>
        private static readonly ConversionPage[] ConversionPages = new ConversionPage[]
        {
            new ConversionPage()
            {
                Route = "kmap_to_logic_circuit",
                Title = "KMap To Logic Circuit",
                Description = "Input a kmap to generate a logic circuit diagram.",
                Result = LogicGateOutput,
                ButtonText = "Show Other Conversions (Simplification, Expression, Truth Table)",
                OtherResults = new string[] { KMapOutput, AlgebraOutput, TruthTableOutput }
            },
            new ConversionPage()
            {
                Route = "kmap_to_simplified",
                Title = "KMap To Simplified",
                Description = "Input a KMap to generate a simplification of the tiles. Hover over the rectangles to see the expression term.",
                Result = KMapOutput,
                ButtonText = "Show Other Conversions (Expression, Truth Table, Logic Circuit)",
                OtherResults = new string[] { AlgebraOutput, TruthTableOutput, LogicGateOutput }
            },
            new ConversionPage()
            {
                Route = "kmap_to_expression",
                Title = "KMap to Boolean Expression",
                Description = "Input a kmap to generate a boolean expression simplification.",
                Result = AlgebraOutput,
                ButtonText = "Show Other Conversions (Simplification, Logic Circuit, Truth Table)",
                OtherResults = new string[] { KMapOutput, TruthTableOutput, LogicGateOutput }
            },
            new ConversionPage()
            {
                Route = "kmap_to_truth_table",
                Title = "KMap To Truth Table",
                Description = "Input a KMap to generate a truth table. ",
                Result = TruthTableOutput,
                ButtonText = "Show Other Conversions (Simplification, Expression, Logic Circuit)",
                OtherResults = new string[] { KMapOutput, AlgebraOutput, LogicGateOutput }
            }
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // First match wins, tested with Contains on the whole URI rather than on the path
            // alone.
            var page = ConversionPages.FirstOrDefault(p => NavigationManager.Uri.Contains(p.Route));

            if (page != null)
            {
                builder.AddMarkupContent(0, $"<h1 class=\"text-center main-web-width\" style=\"font-size: 2rem;\" id=\"title\">{page.Title}</h1>\r\n");
                builder.AddMarkupContent(1, $"<p class=\"text-center main-web-width\">{page.Description}</p>\r\n");
            }

            // The config div stays open until the final CloseElement, so the share button and the
            // solution container are nested inside it.
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "id", "config");
            builder.AddAttribute(4, "class", "main-web-width");

            builder.OpenElement(5, "div");
            builder.AddContent(6, "How many variables are in the K-Map? ");
            builder.OpenElement(7, "input");
            builder.AddAttribute(8, "id", "CharSetSize");
            builder.AddAttribute(9, "type", "number");
            // The limits of 1 to 4 match the check in SolveBtnClick, which builds a KMap only for
            // 4 or fewer variables.
            builder.AddAttribute(10, "min", "1");
            builder.AddAttribute(11, "max", "4");
            builder.AddAttribute(12, "value", "4");
            // The C# side only hands the change over to JsFunc.CharSetSizeChange; it keeps no
            // count of its own.
            builder.AddAttribute(13, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, RedrawInput));
            builder.CloseElement();
            builder.CloseElement();

            // Added as one markup frame, so Blazor's diffing does not track what happens inside
            // the canvas.
            builder.AddMarkupContent(14, "<div>\r\n    <canvas width=\"200\" height=\"200\" id=\"kmapInput\" style=\"cursor:pointer\"></canvas>\r\n</div>\r\n");

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "divider");
            builder.OpenElement(17, "button");
            builder.AddAttribute(18, "id", "share-btn");
            builder.AddAttribute(19, "class", "btn-primary btn");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShareQuestion));
            builder.AddContent(21, "Share");
            builder.CloseElement();
            builder.CloseElement();

            if (page != null)
            {
                // The sequence numbers inside this conditional block are fixed literals, which
                // lets the renderer diff the block correctly whether it appears or not.
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "divider");
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "id", "kmapFullContainer");
                builder.AddMarkupContent(26, SolutionHeader + page.Result);

                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "id", "allConvertBtn");
                builder.AddAttribute(29, "style", "margin-top:40px;cursor:pointer;");
                // A false value leaves the hidden attribute out, so the button shows until
                // ShowAllConverts becomes true and the other results appear.
                builder.AddAttribute(30, "hidden", ShowAllConverts);
                builder.AddAttribute(31, "class", "main-web-width btn btn-primary");
                builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowAllConvertsToggle));
                builder.AddContent(33, page.ButtonText);
                builder.CloseElement();

                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "hidden", !ShowAllConverts);
                // For example, on the logic circuit page this yields divider+KMap, divider+Boolean
                // Algebra, divider+Truth Table in that order.
                builder.AddMarkupContent(36, string.Concat(page.OtherResults.Select(result => StepsDivider + result)));
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            // Closes the config div opened at the start of the tree.
            builder.CloseElement();

            builder.AddMarkupContent(37, "\r\n<br>\r\n<br>\r\n<br>\r\n<div id=\"ad-spot\" class=\"main-web-width\"></div>\r\n<div id=\"ad-spot-afil\" class=\"main-web-width\"></div>\r\n<div id=\"ad-spot2\"></div>\r\n<span id=\"nord-ad-spot\"></span>\r\n<br>\r\n<br>\r\n<br>");
        }

        /// <summary>
        /// Starts false; it is never reset in this class, so once the other results are shown they
        /// stay visible for the component's lifetime.
        /// </summary>
        bool ShowAllConverts { set; get; }
        void ShowAllConvertsToggle()
        {
            ShowAllConverts = true;
        }
        /// <summary>
        /// Uses the synchronous in-process runtime, which holds only when the app runs in
        /// WebAssembly; the cast throws otherwise.
        /// </summary>
        public void RedrawInput()
        {
            ((IJSInProcessRuntime)this.JsRuntime).Invoke<string>("JsFunc.CharSetSizeChange");
        }
        public void ShareQuestion()
        {
            ((IJSInProcessRuntime)this.JsRuntime).Invoke<string>("JsFunc.ShareKmapUrl");
        }
        /// <summary>
        /// Fills the input with a random expression through JsFunc.SetInputText after converting it
        /// to LaTeX.
        /// </summary>
        public void RandomQuestion()
        {
            string question = "";
            // Regenerates until the length is between 15 and 25 characters. The final replacements
            // turn the internal form into LaTeX, so "{C*D}+A*B" becomes "\overline{CD}+AB".
            while (question.Length < 15 || question.Length > 25)
            {
                question = GenerateLine(2, "ABCDABCDABCD01");

            }

            ((IJSInProcessRuntime)this.JsRuntime).Invoke<string>("JsFunc.SetInputText", question.Replace("{", @"\overline{").Replace("*", ""));
        }


        /// <summary>
        /// Builds size factors joined by '*'. Each factor is one character, negated with chance
        /// 0.1, or failing that, with chance about 0.09, replaced by a parenthesised recursive
        /// GenerateLine.
        /// </summary>
        private string GenerateTerm(string charSet, int size)
        {
            Random r = new Random();
            String term = "";
            for (int i = 0; i < size; i++)
            {
                // Random.Next's upper bound is exclusive, so the index stays inside charSet.
                var curr = char.ToString(charSet[r.Next(1, charSet.Length)]);

                // Two separate draws are made, so the parentheses branch is reached only when the
                // first draw fails.
                if (r.NextDouble() > 0.9)
                {
                    curr = Not(curr);
                }
                else if (r.NextDouble() > 0.9)
                {
                    // Mutual recursion with GenerateLine; each level continues only with a small
                    // chance, so the nesting ends.
                    curr = Parentheses(GenerateLine(2, charSet));
                }

                if (term.Length == 0)
                {
                    term = curr;
                }
                else
                {
                    term = $"{term}*{curr}";
                }
            }

            return term;
        }

        /// <summary>
        /// The doubled braces in the interpolated string escape to literal braces: "A" becomes
        /// "{A}", the internal NOT form.
        /// </summary>
        private string Not(string term)
        {
            return $"{{{term}}}";
        }

        private string Parentheses(string term)
        {
            return $"({term})";
        }

        /// <summary>
        /// Joins size terms with '+'. Each term is wrapped in NOT with chance 0.3.
        /// </summary>
        private string GenerateLine(int size, string charSet)
        {
            var random = new Random();
            String str = "";
            for (int i = 0; i < size; i++)
            {
                // With size 2, Next(1, 2) always returns 1, so every term has exactly 2 factors.
                int termSize = random.Next(1, size) + 1;
                string term = GenerateTerm(charSet, termSize);
                if (random.NextDouble() > 0.7)
                {
                    term = Not(term);
                }

                if (str == string.Empty)
                {
                    str = term;
                }
                else
                {
                    str = $"{str}+{term}";
                }
            }
            return str;
        }

        protected override async Task OnAfterRenderAsync(bool firstRun)
        {
            if (firstRun)
            {
                // Runs once, after the canvases and placeholders from BuildRenderTree exist in the
                // DOM.
                await JsRuntime.InvokeAsync<object>("JsFunc.KMapPageInit");
            }
        }

        /// <summary>
        /// Rewrites LaTeX into the parser's format by stripping the LaTeX commands and spaces,
        /// upper-casing, and inserting the '*' that implicit AND leaves out. The braces left behind
        /// by \overline become the NOT markers.
        /// </summary>
        private static string LatexToInternalFormat(string latex)
        {
            // The commands are stripped before ToUpper, so the matching is case-sensitive against
            // lowercase LaTeX.
            var question = latex.Replace(@"\overline", "").Replace(@"\left", "").Replace(@"\right", "").Replace(" ", "").ToUpper();

            string formattedQuestion = "";
            // '-' acts as a start marker so the first character is copied without a leading '*'.
            char prev = '-';
            foreach (var c in question)
            {
                // Drops the second of two consecutive '+', so "A++B" becomes "A+B".
                if (c == '+' && prev == '+')
                {

                }
                else if ((char.IsLetterOrDigit(c)) && prev == '-')
                {
                    formattedQuestion += c;

                }
                else if (char.IsLetterOrDigit(c) && (char.IsLetterOrDigit(prev) || prev == '}' || prev == ')'))
                {
                    // Adjacent operands mean AND: "AB" becomes "A*B" and "{A}B" becomes "{A}*B".
                    formattedQuestion = formattedQuestion + '*' + c;

                }
                else if ((c == '{' || c == '(') && char.IsLetterOrDigit(prev))
                {

                    // A group that follows an operand: "A(B)" becomes "A*(B)".
                    formattedQuestion = formattedQuestion + '*' + c;

                }
                else if ((c == '{' || c == '(') && (prev == '}' || prev == ')'))
                {

                    // Two adjacent groups: "(A)(B)" becomes "(A)*(B)".
                    formattedQuestion = formattedQuestion + '*' + c;

                }
                else
                {
                    formattedQuestion += c;

                }
                // Updated even when a duplicate '+' was dropped, so longer runs such as "+++" also
                // collapse to a single '+'.
                prev = c;

            }

            return formattedQuestion;
        }

        /// <summary>
        /// Returns the internal-format string, not the solver's output. Parsing still runs, so
        /// input that fails to parse surfaces as an exception to the JS caller.
        /// </summary>
        [JSInvokable]
        public string SolveLatex(object latex)
        {

            //Convert Latex to my internal format used for BooleanAlgebra Parser.Parse()
            var Input = LatexToInternalFormat(latex.ToString());

            //Parse the input as a boolean expression
            var Op = Parser.Parse(Input);
            //Solve input
            var Solution = BooleanAlgebra.Parser.Solver.Solve(ref Op);

            //return the converted input
            return Input;
        }

        /// <summary>
        /// Called from JS with a JSON KMapConfig that lists the variables and the selected tiles.
        /// </summary>
        [JSInvokable]
        public KMapResult SolveKmap(object objtiles)
        {
            Console.WriteLine(objtiles.ToString());
            // System.Text.Json matches property names case-sensitively by default, so the JSON
            // must use exactly charSet, tiles, x and y.
            KMapConfig config = System.Text.Json.JsonSerializer.Deserialize<KMapConfig>(objtiles.ToString());

            var converter = new KMap(config.charSet);
            List<Rectangle> kmapSolution = new List<Rectangle>();

            // Each selected tile is marked by its grid coordinates before solving.
            config.tiles.ForEach((tile) => converter.Add(tile.x, tile.y));

            var solution = converter.Solve();
            // The raw grouping from Solve is passed through OptimizeSelections before any output
            // is built, so the rectangles, algebra, truth table and gates all come from the same
            // selections.
            solution = converter.OptimizeSelections(solution);

            solution.ForEach((selection) => kmapSolution.Add(new Rectangle(selection, config.charSet)));

          
            var nodesBoolExpression = KMap.SelectionsToEquation(solution, config.charSet);

            // The cast requires SelectionsToEquation to return a Root node; otherwise the call
            // throws.
            var tt = new TruthTable((Root)nodesBoolExpression, config.charSet);

            string truthTableHtml = tt.ToHtml();


            var lgb = new LogicGateBuilder();
            lgb.Load((Root)nodesBoolExpression);

            // The algebra string reverses LatexToInternalFormat: "{A}*B" becomes "\overline{A}B".
            return new KMapResult()
            {
                kmapSolution = kmapSolution,
                algebraLatex = Parser.FormatBoolean(nodesBoolExpression).Replace("{", @"\overline{").Replace("*", ""),
                truthTableHtml = truthTableHtml,
                gateNodes = lgb.nodes
            };
        }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        string[] HelpMessages = new string[]
        {
            "Press '!' to insert a 'not' gate"
            ,"Hover over variables in the step info to view more info (WIP)",
            "Press '+' for an 'or' gate. Eg; A+B"
            ,"Side by side characters represents an 'and' gate. Eg; AB+CA"
            ,"Select text and press '!' to Not the selection"
        };

        /// <summary>
        /// Modulo that is never negative for positive m: mod(-1, 5) is (-1 + 5) % 5 = 4, so
        /// stepping back from index 0 wraps to the last message.
        /// </summary>
        int mod(int x, int m)
        {
            return (x % m + m) % m;
        }

        string msg = "Press '!' to insert a Not";

        void HelpInc()
        {
            helpIndex = helpIndex + 1;
            // helpIndex is never clamped; mod maps it into range on each use, so it can go
            // negative.
            msg = HelpMessages[mod(helpIndex, HelpMessages.Length)];
        }
        void HelpDec()
        {
            helpIndex = helpIndex - 1;
            msg = HelpMessages[mod(helpIndex, HelpMessages.Length)];
        }
        private List<StepData> renderSteps;
        private int helpIndex = 0;

        /// <summary>
        /// Reads the question from the editor, solves it step by step, builds a truth table, and
        /// for 4 or fewer variables also a KMap, then sends everything to JsFunc.RenderLatexList.
        /// </summary>
        private void SolveBtnClick()
        {
            try
            {
                //- Convert Latex string to my internal format used for BooleanAlgebra Parser.Parse()
                string question = ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.GetQuestion");

                // An empty editor does nothing.
                if (question == "")
                {
                    return;
                }

                //Values for missing variables
                bool question_has_missing_value = false;
                var inputQuestion = LatexToInternalFormat(question);

                //- Get all of the unique characters from the string
                HashSet<char> charSet = new HashSet<char>();
                // Only letters count as variables, so the constants 0 and 1 add no column to the
                // truth table or the KMap.
                foreach (var c in inputQuestion)
                {
                    if (Char.IsLetter(c))
                    {
                        charSet.Add(c);
                    }
                }

                List<char> charList = charSet.ToList();

                //Parse the input as a boolean expression
                var Op = Parser.Parse(inputQuestion);

                //Solve input
                var Solution = Solver.Solve(ref Op);

                //Display steps in UI
                List<String> steps = new List<String>();
                // Each step adds its GetClasses strings to one flat list.
                foreach (var item in Solution)
                {
                 
                    steps.AddRange(item.GetClasses());
                }

                var mathSteps = new List<string[]>();
                foreach (var item in Solution)
                {
                    // Each pair is the step's MathJax and its header, in step order.
                    mathSteps.Add(new string[] { item.ToMathjax(), item.FormatHeader() });
                }
               

                var chars = charList;
                TruthTable tt = new TruthTable((Root)Op, chars);
                string tt_answer = tt.ToHtml();

                List<Rectangle> kmap_solution = new List<Rectangle>();
                if (charList.Count <= 4)
                {
                    var converter = new KMap(charList);
                    // The input is parsed again so the KMap loads from a fresh tree rather than
                    // from Op, which Solve may have changed.
                    var parser = Parser.Parse(inputQuestion);
                    converter.Load((Root)parser);
                    var solution = converter.Solve();
                    solution = converter.OptimizeSelections(solution);
                   
                    foreach (var item in solution)
                    {
                        kmap_solution.Add(new Rectangle(item, charList));
                    }

                    // If the expression rebuilt from the KMap selections and the solver's final
                    // step differ under ListCompare, the flag sent to JS is set. With more than 4
                    // variables this check is skipped and the flag stays false.
                    if (!Solver.ListCompare(KMap.SelectionsToEquation(solution, charList).GetAll(), Solution.Last<StepData>().Op.GetAll()))
                    {
                        question_has_missing_value = true;
                    }
                }
                ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.RenderLatexList",
                    new List<object>()
                    {
                        mathSteps, steps, tt_answer, kmap_solution, charList, question_has_missing_value
                    }
                    );
            }
            catch (Exception e)
            {
                throw e;
            }


        }


    }
}
