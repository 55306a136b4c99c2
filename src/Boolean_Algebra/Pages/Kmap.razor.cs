/*
 * Backs the /kmap page: it renders a K-map input canvas, a share button and empty solution
 * containers, and leaves drawing and input handling to JavaScript functions reached through JS
 * interop. JavaScript calls the static SolveKmap with a JSON tile configuration. That method fills
 * a KMap from the tiles, solves and optimizes the groupings, and returns rectangles, a LaTeX
 * equation, truth-table HTML and logic-gate nodes together in one KMapResult. Other members
 * convert LaTeX into the parser's internal notation, where '*' joins and-factors and '{...}' marks
 * a negation, and pass it to the parser, solver, truth table and KMap. A help-message index and a
 * random-question generator keep small per-component state.
 */
using BooleanAlgebra.Operators.Gates;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BooleanAlgebra.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BooleanAlgebra.LogicGate;
using BooleanAlgebra.KMap;
using BooleanAlgebra.TruthTable;
using System.Text.Json;
using Boolean_Algebra.Components;
using Boolean_Algebra.Shared;

namespace Boolean_Algebra.Pages 
{
    [Layout(typeof(MainLayout))]
    [Route("/kmap")]
    public class Kmap : ComponentBase
    {
        /* #region Properties */
        [Inject]
        private IJSRuntime JsRuntime { set; get; }

        /// <summary>
        /// Cycled by HelpInc and HelpDec through mod, so helpIndex can run negative or past the end
        /// without going out of range.
        /// </summary>
        private string[] HelpMessages = { "Press '!' to insert a 'not' gate",
                                                "Hover over variables in the step info to view more info (WIP)",
                                                "Press '+' for an 'or' gate. Eg; A+B",
                                                "Side by side characters represents an 'and' gate. Eg; AB+CA", 
                                                "Select text and press '!' to Not the selection" };
        /// <summary>
        /// Shown text for the help cycle; it starts as a string that is not in HelpMessages until
        /// the first HelpInc or HelpDec.
        /// </summary>
        private string msg = "Press '!' to insert a Not";

        private List<StepData> renderSteps;
        private int helpIndex = 0;
        /* #endregion */


        #region Layout

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The integer passed to each builder call is a sequence number the renderer uses to
            // diff the tree; numbers must stay distinct and increasing across call sites, so new
            // elements need fresh numbers rather than reused ones.
            builder.AddMarkupContent(0, "<h1 class=\"text-center main-web-width\" id=\"title\">K-Map Simplifier</h1>\r\n\r\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "id", "config");
            builder.AddAttribute(3, "class", "main-web-width");
            builder.AddMarkupContent(4, "\r\n    ");
            builder.OpenElement(5, "div");
            builder.AddContent(6, "How many variables are in the K-Map? ");
            // The number input is limited to 1 through 4 and starts at 4, which matches the
            // charSet.Count <= 4 limit applied before a KMap is built in SolveBtnClick.
            builder.OpenElement(7, "input");
            builder.AddAttribute(8, "id", "CharSetSize");
            builder.AddAttribute(9, "type", "number");
            builder.AddAttribute(10, "min", "1");
            builder.AddAttribute(11, "max", "4");
            builder.AddAttribute(12, "value", "4");
            builder.AddAttribute(13, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, RedrawInput));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(14, "\r\n    ");
            builder.AddMarkupContent(15, "<div>\r\n        <canvas width=\"200\" height=\"200\" id=\"kmapInput\" style=\"cursor:pointer\"></canvas>\r\n    </div>\r\n    ");
            builder.AddMarkupContent(16, "<div>X are <a target=\"_blank\" href=\"https://en.wikipedia.org/wiki/Don%27t-care_term\">Don't Care</a> tiles.</div>\r\n    ");
            builder.AddMarkupContent(17, "<div>O are normal tiles. AKA 1</div>\r\n    ");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "divider");
            builder.AddMarkupContent(20, "\r\n        ");
            builder.OpenElement(21, "button");
            builder.AddAttribute(22, "id", "share-btn");
            builder.AddAttribute(23, "class", "btn-primary btn");
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShareQuestion));
            builder.AddContent(25, "Share");
            builder.CloseElement();
            builder.AddMarkupContent(26, "\r\n    ");
            builder.CloseElement();
            builder.AddMarkupContent(27, "\r\n\r\n    ");
            builder.AddMarkupContent(28, "<div class=\"divider\">\r\n        <div id=\"kmapFullContainer\">\r\n            <h2 class=\"text-center\">Solution</h2>\r\n            <hr class=\"stepsHr\">\r\n            <h3>KMap</h3>\r\n            <span id=\"answerLocation\">\r\n                <canvas width=\"300\" height=\"200\" id=\"kmapOutput\"></canvas>\r\n            </span>\r\n            <hr class=\"stepsHr\">\r\n            <h3>Boolean Algebra</h3>\r\n            <span class=\"step-data\" id=\"kmapAlgebraAnswer\"></span>\r\n            <hr class=\"stepsHr\">\r\n            <h3>Truth Table</h3>\r\n            <div id=\"truthtableLocation\" class=\"truthtable\">\r\n            </div>\r\n            <hr class=\"stepsHr\">\r\n            <h3>Logic Gate</h3>\r\n            <span id=\"logicgateLocation\">\r\n\r\n            </span>\r\n        </div>\r\n    </div>\r\n");
            builder.CloseElement();
            builder.AddMarkupContent(29, "\r\n\r\n\r\n\r\n<br>\r\n<br>\r\n<br>\r\n<div id=\"ad-spot\" class=\"main-web-width\"></div>\r\n<div id=\"ad-spot-afil\" class=\"main-web-width\"></div>\r\n<div id=\"ad-spot2\"></div>\r\n<span id=\"nord-ad-spot\"></span>\r\n<br>\r\n<br>\r\n<br>");
        }

        #endregion


        #region General

        /// <summary>
        /// The cast to IJSInProcessRuntime gives a synchronous Invoke; it throws
        /// InvalidCastException when the injected runtime does not implement that interface.
        /// </summary>
        public void RedrawInput()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.CharSetSizeChange");
        }

        public void ShareQuestion()
        {
            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.ShareKmapUrl");
        }

        /// <summary>
        /// Regenerates until the length lies in 15..25 inclusive, then rewrites internal notation
        /// as LaTeX: '{' becomes '\overline{' and each '*' is dropped, so "{A*B}+C*D" is sent as
        /// "\overline{A B}+C D".
        /// </summary>
        public void RandomQuestion()
        {
            string question = "";
            while(question.Length < 15 || question.Length > 25)
                question = GenerateLine(2, "ABCDABCDABCD01");

            ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.SetInputText", question.Replace("{", "\\overline{").Replace("*", ""));
        }


        /// <summary>
        /// Builds size factors joined by '*'. charSet[r.Next(1, Length)] never picks index 0, so
        /// with "ABCDABCDABCD01" 'A' has 2 chances in 13, B, C and D 3 each, and '0' and '1' 1
        /// each. A factor is negated when the first roll exceeds 0.9; otherwise a second roll above
        /// 0.9 replaces it with a parenthesised nested GenerateLine, which recurses back here.
        /// </summary>
        private string GenerateTerm(string charSet, int size)
        {

            Random r = new Random();
            string term = "";
            while(size-- > 0)
            {
                string c = char.ToString(charSet[r.Next(1, charSet.Length)]);

                if(r.NextDouble() > 0.9)
                    c = Not(c);
                else if(r.NextDouble() > 0.9)
                    c = Parentheses(GenerateLine(2, charSet));

                if(term.Length == 0)
                    term = c;
                else
                    term += "*" + c;
            }
            return term;
        }
        private string Not(string term)
        {
            return "{" + term + "}";
        }
        private string Parentheses(string term)
        {
            return "(" + term + ")";

        }
        /// <summary>
        /// Joins size terms with '+', and each term has r.Next(1, size) + 1 factors. With size 2,
        /// r.Next(1, 2) is always 1, so every term has two factors, e.g. "A*B+{C*D}". A whole term
        /// is negated when the roll exceeds 0.7.
        /// </summary>
        private string GenerateLine(int size, string charSet)
        {
            Random r = new Random();
            string prev = "";
            for(int i = 0; i < size; i++)
            {
                int nestedLen = r.Next(1, size) + 1;

                string s = GenerateTerm(charSet, nestedLen);

                if(r.NextDouble() > 0.7)
                    s = Not(s);

                if(prev == string.Empty)
                    prev = s;
                else
                    prev += "+" + s;
            }

            return prev;
        }


        /// <summary>
        /// The canvases exist in the DOM only after the first render, so JS initialisation runs
        /// here, and later renders skip it.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRun)
        {
            if (firstRun)
                await JsRuntime.InvokeAsync<object>("JsFunc.KMapPageInit");
        }

        /// <summary>
        /// Strips \overline, \left, \right and spaces and uppercases the text, so only the braces
        /// of an overline remain as the negation marker. The loop then inserts the implicit '*' for
        /// adjacent operands and collapses repeated '+'. The variable last starts as the sentinel
        /// '-' so that the first operand gets no leading '*'. Trace:
        /// "\overline{A}B+C\left(D\right)" becomes "{A}B+C(D)". 'B' follows '}' and gains a '*',
        /// and '(' follows 'C' and gains one, giving "{A}*B+C*(D)".
        /// </summary>
        private static string LatexToInternalFormat(string latex)
        {
            var nLatex = latex.Replace("\\overline", "").Replace("\\left", "").Replace("\\right", "").Replace(" ", "").ToUpper();

            var result = "";

            var last = '-';
            foreach (var c in nLatex)
            {
                // A '+' directly after another '+' is skipped, so "A++B" yields "A+B".
                if(c == '+' && last == '+')
                     continue;

                if (char.IsLetterOrDigit(c) && last == '-')
                {
                    result += c.ToString();
                    last = c;
                    continue;
                }

                //F3 F4
                if (char.IsLetterOrDigit(c) && (char.IsLetterOrDigit(last) || last == '}' || last == ')'))
                    result += "*" + c.ToString();
                //3(3(
                else if ((c == '{' || c == '(') && char.IsLetterOrDigit(last) || 
                        //}(
                        ((c == '{' || c == '(') && (last == '}' || last == ')')))
                    result += "*" + c.ToString();
                else
                    result += c.ToString();
                
                last = c;
            }

            return result;
        }


        /// <summary>
        /// Parsing and solving run before the return, so malformed input surfaces as an exception
        /// to the JS caller. Only the converted string is returned.
        /// </summary>
        [JSInvokable]
        public string SolveLatex(object latex)
        {
            var internalString = LatexToInternalFormat(latex.ToString());
            var parsedLatex = BooleanAlgebra.Parser.Parser.Parse(internalString);
            List<BooleanAlgebra.Parser.StepData> steps = Solver.Solve(ref parsedLatex);

            return internalString;
        }

        /// <summary>
        /// Static, so JS can call it through the assembly without a component instance reference.
        /// With System.Text.Json interop, an object parameter arrives as a JsonElement, and its
        /// ToString returns the raw JSON text that is deserialized into KMapConfig.
        /// </summary>
        [JSInvokable]
        public static KMapResult SolveKmap(object objtiles)
        {
            Console.WriteLine(objtiles.ToString());
            var config = JsonSerializer.Deserialize<KMapConfig>(objtiles.ToString());

            KMap solver = new KMap(config.charSet);

            List<Rectangle> rectangles = new List<Rectangle>();
            // Every tile, including don't-care tiles flagged by dontcare, must be added before
            // Solve, because Solve works from the KMap's accumulated tiles.
            config.tiles.ForEach(tile =>{
                solver.Add(tile.x, tile.y, tile.dontcare);
            });

            var solutions = solver.Solve();

            // OptimizeSelections takes Solve's output, so the rectangles, equation, truth table
            // and gate nodes below all reflect the optimized selections.
            solutions = solver.OptimizeSelections(solutions);

            solutions.ForEach(selection => rectangles.Add(new Rectangle(selection, config.charSet)));

            var eq = KMap.SelectionsToEquation(solutions, config.charSet);
            // The cast to Root throws InvalidCastException if SelectionsToEquation returns another
            // node type.
            var truthTable = new TruthTable((Root)eq, config.charSet);
            string truthTableHtml = truthTable.ToHtml();


            var logicGateBuilder = new LogicGateBuilder();
            logicGateBuilder.Load((Root)eq);

            KMapResult result = new KMapResult()
            {
                kmapSolution = rectangles,
                algebraLatex = BooleanAlgebra.Parser.Parser.FormatBoolean(eq).Replace("{", "\\overline{").Replace("*", ""),
                truthTableHtml = truthTableHtml,
                gateNodes = logicGateBuilder.nodes,
            };

            return result;
        }

        /// <summary>
        /// C# % keeps the dividend's sign, so -1 % 5 is -1; adding m and taking % again gives (-1 +
        /// 5) % 5 = 4, always in 0..m-1 for positive m.
        /// </summary>
        private int mod(int x, int m) {
            return (x%m + m)%m;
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
        /// An empty question returns before any parsing.
        /// </summary>
        private void SolveBtnClick()
        {
            try
            {
                string question = ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.GetQuestion");

                if (question == "")
                    return;

                bool modSolutionWrong = false;

                question = LatexToInternalFormat(question);

               

                // Only letters are collected, so constants '0' and '1' never become truth-table or
                // K-map variables.
                HashSet<char> vars = new HashSet<char>();

                foreach (char c in question)
                    if (char.IsLetter(c))
                        vars.Add(c);

                List<char> charSet = vars.ToList();


                var parsed = Parser.Parse(question);
                // Solve takes parsed by ref, so the truth table below is built from whatever tree
                // Solve leaves in parsed.
                List<StepData> data = Solver.Solve(ref parsed);

                List<string> classesData = new List<string>();
                foreach (var step in data)
                    classesData.AddRange(step.GetClasses());

                List<string[]> mathSteps = new List<string[]>();
                foreach (var step in data)
                    mathSteps.Add(new [] { step.ToMathjax(), step.FormatHeader() });


                var truthTable = new TruthTable((Root)parsed, charSet);

                var rects = new List<Rectangle>();

                // A KMap is built only for four or fewer variables. The question is parsed again
                // so that Load receives a tree separate from the one handed to Solve by ref.
                if(charSet.Count <= 4)
                {
                    KMap kMap = new KMap(charSet);
                    var parsedLatex = BooleanAlgebra.Parser.Parser.Parse(question);
                    kMap.Load((Root)parsedLatex);
                    var selections = kMap.Solve();

                    selections = kMap.OptimizeSelections(selections); 


                    foreach(var selection in selections)
                        rects.Add(new Rectangle(selection, charSet));



                    // The flag is set when the K-map equation's GetAll list and the final solver
                    // step's GetAll list fail Solver.ListCompare, telling the page the two results
                    // disagree.
                    if(!Solver.ListCompare(KMap.SelectionsToEquation(selections, charSet).GetAll(), data.Last().Op.GetAll()))
                        modSolutionWrong = true;
                }

                // The six entries travel as one positional list, so reordering them changes what
                // each index holds on the receiving side.
                var obj = new List<object>() { mathSteps, classesData, truthTable.ToHtml(), rects, charSet, modSolutionWrong };
                ((IJSInProcessRuntime)JsRuntime).Invoke<string>("JsFunc.RenderLatexList", obj);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
