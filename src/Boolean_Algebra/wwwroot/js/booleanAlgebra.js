// The pages' script: the editor, typesetting, the K-map and gate drawings, and the K-map input.
// The pages call mobilecheck and JsFunc from C#; synchronous calls return a string or nothing.

// MathJax reads this configuration when its script loads; formulas are typeset on request only.
window.MathJax = {
    startup: { typeset: false },
    svg: { fontCache: 'local' }
};

function mobilecheck() {
    return /Android|webOS|iPhone|iPad|iPod|BlackBerry|IEMobile|Opera Mini|Mobile|Tablet/i.test(navigator.userAgent) ? "true" : "false";
}

window.JsFunc = (function () {
    var mathField = null;
    var dotNetRef = null;
    // The K-map input: the variable count and the cells, keyed "x,y" (1-based), valued "1" or "X".
    var kmapInput;
    var kmapLetters = ['A', 'B', 'C', 'D'];

    function byId(id) {
        return document.getElementById(id);
    }

    function grayLabel(index, bits) {
        var gray = (index ^ (index >> 1)).toString(2);
        while (gray.length < bits) gray = '0' + gray;
        return bits === 0 ? '' : gray;
    }

    /* ---------- Editor ---------- */

    // A keypad key keeps the focus in the editor: a blur would close a bracket that is still open.
    document.addEventListener('mousedown', function (e) {
        if (e.target.closest && e.target.closest('.mobile-button')) e.preventDefault();
    });

    function pressGo() {
        var btn = byId('submit-btn');
        if (btn) btn.click();
    }

    function BooleanAlgebraPageInit(ref) {
        dotNetRef = ref;
        var el = byId('question');
        // Runs after every render: each editor element is set up once.
        if (!el || el.getAttribute('data-editor') === 'ready') return;
        el.setAttribute('data-editor', 'ready');

        mathField = MathQuill.getInterface(2).MathField(el, {
            handlers: { enter: pressGo }
        });
        // '!' puts a bar over the cursor, or over the selection.
        el.addEventListener('keydown', function (e) {
            if (e.key === '!') {
                e.preventDefault();
                e.stopPropagation();
                mathField.cmd('\\overline');
            }
        }, true);

        // A shared link carries the question in the parser's own form.
        var shared = new URLSearchParams(location.search).get('q');
        if (shared) {
            mathField.latex(shared.replace(/\{/g, '\\overline{').replace(/\*/g, ''));
            setTimeout(pressGo, 0);
        }
    }

    function GetQuestion() {
        return mathField ? mathField.latex() : '';
    }

    function SetInputText(latex) {
        if (mathField) mathField.latex(latex);
    }

    function AddCharToInput(c) {
        mathField.typedText(c);
        mathField.focus();
    }

    function AddCmdToInput(cmd) {
        mathField.cmd(cmd);
        mathField.focus();
    }

    function MoveCursorLeft() {
        mathField.keystroke('Left');
        mathField.focus();
    }

    function MoveCursorRight() {
        mathField.keystroke('Right');
        mathField.focus();
    }

    function KeyBackspace() {
        mathField.keystroke('Backspace');
        mathField.focus();
    }

    /* ---------- Share ---------- */

    function showLink(url) {
        var box = byId('share-link');
        if (!box) {
            box = document.createElement('input');
            box.id = 'share-link';
            box.className = 'share-link';
            box.readOnly = true;
            byId('share-btn').insertAdjacentElement('afterend', box);
        }
        box.value = url;
        box.select();
        if (navigator.clipboard) navigator.clipboard.writeText(url).catch(function () { });
    }

    function Share() {
        var error = byId('errorLocation');
        try {
            var internal = dotNetRef.invokeMethod('SolveLatex', GetQuestion());
            if (error) error.textContent = '';
            showLink(location.origin + location.pathname + '?q=' + encodeURIComponent(internal));
        } catch (e) {
            if (error) error.textContent = 'This question could not be read: ' + e.message;
        }
    }

    /* ---------- Typesetting and steps ---------- */

    // Typesets every .step-data that is not typeset yet; its text is TeX without delimiters.
    function RenderLatex() {
        if (!window.MathJax || !MathJax.tex2svg) {
            if (window.MathJax && MathJax.startup && MathJax.startup.promise) MathJax.startup.promise.then(RenderLatex);
            return;
        }
        if (!byId('MJX-SVG-styles')) document.head.appendChild(MathJax.svgStylesheet());
        var pending = document.querySelectorAll('.step-data:not([data-typeset])');
        Array.prototype.forEach.call(pending, function (el) {
            var tex = el.textContent;
            el.setAttribute('data-typeset', 'true');
            el.textContent = '';
            el.appendChild(MathJax.tex2svg(tex, { display: false }));
        });
        bindHover();
    }

    var hoverClasses = [];

    // Pointing at an element of class X_event highlights the elements of class X.
    function bindHover() {
        hoverClasses.forEach(function (name) {
            Array.prototype.forEach.call(document.getElementsByClassName(name + '_event'), function (el) {
                if (el.hoverBound) return;
                el.hoverBound = true;
                el.addEventListener('mouseenter', function () { highlight(name, true); });
                el.addEventListener('mouseleave', function () { highlight(name, false); });
            });
        });
    }

    function highlight(name, on) {
        Array.prototype.forEach.call(document.getElementsByClassName(name), function (el) {
            el.classList.toggle('highlight', on);
        });
    }

    function fillSteps(id, steps) {
        var list = byId(id);
        if (!list || !steps) return;
        list.innerHTML = '';
        steps.forEach(function (step) {
            var item = document.createElement('div');
            item.className = 'step';
            var head = document.createElement('div');
            head.className = 'step-header';
            head.innerHTML = step[1];
            var data = document.createElement('div');
            data.className = 'step-data';
            data.textContent = step[0];
            item.appendChild(head);
            item.appendChild(data);
            list.appendChild(item);
        });
    }

    // list: steps as [tex, header] pairs, hover classes, truth table markup, rectangles, variables,
    // mismatch flag, then (from the expression pages) original and minimal gate nodes and POS steps.
    function RenderLatexList(list) {
        var steps = list[0] || [];
        var rects = list[3] || [];
        hoverClasses = list[1] || [];

        fillSteps('stepList', steps);
        fillSteps('posStepList', list[8]);

        var answer = byId('answerLocation');
        if (answer && steps.length > 0) {
            answer.innerHTML = '';
            var data = document.createElement('span');
            data.className = 'step-data';
            data.textContent = steps[steps.length - 1][0];
            answer.appendChild(data);
        }

        var error = byId('errorLocation');
        if (error) {
            error.textContent = list[5]
                ? 'Note: the K-Map gives ' + rects.map(function (r) { return r.eq; }).join(' + ')
                : '';
        }

        var table = byId('truthtableLocation');
        if (table) table.innerHTML = list[2] || '';

        var canvas = byId('kmapCanvas');
        if (canvas) {
            drawKMap(canvas, list[4] || [], function (x, y) {
                return rects.some(function (r) { return covers(r, x, y, canvas.kmap); }) ? '1' : '0';
            }, rects);
        }

        drawGates(byId('originalView'), list[6]);
        drawGates(byId('minimalView'), list[7]);

        RenderLatex();
    }

    /* ---------- K-map drawing ---------- */

    var groupColors = ['#d62728', '#1f77b4', '#2ca02c', '#9467bd', '#ff7f0e', '#17becf', '#8c564b', '#e377c2'];

    // Whether a rectangle (1-based, wrapping round the edges) covers cell x, y.
    function covers(r, x, y, map) {
        return ((x - r.x + map.cols) % map.cols) < r.w && ((y - r.y + map.rows) % map.rows) < r.h;
    }

    // The parts of a span that may run past the edge: [start, length] pairs.
    function wrapParts(start, length, size) {
        var end = start + length - 1;
        if (end <= size) return [[start, length]];
        return [[start, size - start + 1], [1, end - size]];
    }

    // Draws a K-map for the variables (sorted; the first half labels the rows, the rest the
    // columns, in Gray code order), the value of each cell and the groups. Pointing at a group
    // shows its term.
    function drawKMap(canvas, vars, cellValue, rects, hovered) {
        var sorted = vars.slice().sort();
        var ctx = canvas.getContext('2d');
        if (sorted.length < 1 || sorted.length > 4) {
            canvas.kmap = null;
            ctx.clearRect(0, 0, canvas.width, canvas.height);
            return;
        }
        var rowBits = Math.ceil(sorted.length / 2);
        var colBits = sorted.length - rowBits;
        var map = {
            rows: 1 << rowBits, cols: 1 << colBits, size: 50, left: 60, top: 50,
            rects: rects, vars: vars, cellValue: cellValue, hovered: hovered
        };
        canvas.kmap = map;
        canvas.width = map.left + map.cols * map.size + 10;
        canvas.height = map.top + map.rows * map.size + 30;

        ctx.clearRect(0, 0, canvas.width, canvas.height);
        ctx.fillStyle = '#000';
        ctx.strokeStyle = '#000';
        ctx.lineWidth = 1;
        ctx.font = '16px sans-serif';
        ctx.textAlign = 'center';
        ctx.textBaseline = 'middle';

        ctx.fillText(sorted.slice(0, rowBits).join('') + '\\' + sorted.slice(rowBits).join(''), map.left / 2, map.top / 2);
        for (var c = 0; c < map.cols; c++) {
            ctx.fillText(grayLabel(c, colBits), map.left + (c + 0.5) * map.size, map.top - 15);
        }
        for (var r = 0; r < map.rows; r++) {
            ctx.fillText(grayLabel(r, rowBits), map.left / 2, map.top + (r + 0.5) * map.size);
        }

        for (var y = 1; y <= map.rows; y++) {
            for (var x = 1; x <= map.cols; x++) {
                var cx = map.left + (x - 1) * map.size;
                var cy = map.top + (y - 1) * map.size;
                ctx.strokeRect(cx, cy, map.size, map.size);
                ctx.fillText(cellValue(x, y), cx + map.size / 2, cy + map.size / 2);
            }
        }

        rects.forEach(function (rect, i) {
            var inset = 4 + (i % 4) * 3;
            ctx.strokeStyle = groupColors[i % groupColors.length];
            ctx.lineWidth = rect === hovered ? 4 : 2;
            wrapParts(rect.x, rect.w, map.cols).forEach(function (px) {
                wrapParts(rect.y, rect.h, map.rows).forEach(function (py) {
                    ctx.strokeRect(map.left + (px[0] - 1) * map.size + inset, map.top + (py[0] - 1) * map.size + inset,
                        px[1] * map.size - 2 * inset, py[1] * map.size - 2 * inset);
                });
            });
        });

        if (hovered) {
            ctx.fillStyle = '#000';
            ctx.textAlign = 'left';
            ctx.fillText(hovered.eq, map.left, map.top + map.rows * map.size + 15);
        }
        canvas.title = hovered ? hovered.eq : '';

        if (!canvas.hoverBound) {
            canvas.hoverBound = true;
            canvas.addEventListener('mousemove', function (e) {
                var m = canvas.kmap;
                if (!m) return;
                var cell = cellAt(canvas, e);
                var found = cell ? m.rects.filter(function (rect) { return covers(rect, cell.x, cell.y, m); })[0] : undefined;
                if (found !== m.hovered) drawKMap(canvas, m.vars, m.cellValue, m.rects, found);
            });
            canvas.addEventListener('mouseleave', function () {
                var m = canvas.kmap;
                if (m && m.hovered) drawKMap(canvas, m.vars, m.cellValue, m.rects);
            });
        }
    }

    // The 1-based cell under the pointer, or null.
    function cellAt(canvas, e) {
        var m = canvas.kmap;
        var box = canvas.getBoundingClientRect();
        var x = Math.floor((e.clientX - box.left - m.left) / m.size) + 1;
        var y = Math.floor((e.clientY - box.top - m.top) / m.size) + 1;
        if (x < 1 || y < 1 || x > m.cols || y > m.rows) return null;
        return { x: x, y: y };
    }

    /* ---------- Logic gate drawing ---------- */

    var gateWidth = { INPUT: 24, OUTPUT: 60, AND: 40, OR: 44, NOT: 38 };

    // Draws the gate nodes (Output first, links by guid) as SVG: the inputs on the left, the
    // output on the right.
    function drawGates(container, nodes) {
        if (!container) return;
        container.innerHTML = '';
        if (!nodes || nodes.length === 0) return;

        var byGuid = {};
        nodes.forEach(function (node) { byGuid[node.guid] = node; });
        var output = nodes.filter(function (node) { return node.circutType === 'OUTPUT'; })[0];

        function inputsOf(node) {
            var links = node.circutType === 'AND' || node.circutType === 'OR' ? [node.leftInput, node.rightInput]
                : node.circutType === 'INPUT' ? [] : [node.input];
            return links.filter(Boolean).map(function (link) { return byGuid[link.guid]; });
        }

        // Every gate stands right of all its inputs; the inputs take one row each, top to bottom.
        var row = 0;
        var maxLevel = 0;
        function layout(node) {
            var inputs = inputsOf(node);
            inputs.forEach(layout);
            node.level = inputs.length === 0 ? 0 : 1 + Math.max.apply(null, inputs.map(function (n) { return n.level; }));
            node.y = inputs.length === 0 ? 30 + 50 * row++
                : inputs.reduce(function (sum, n) { return sum + n.y; }, 0) / inputs.length;
            node.x = 20 + node.level * 90;
            maxLevel = Math.max(maxLevel, node.level);
        }
        layout(output);

        var parts = [];
        nodes.forEach(function (node) {
            if (node.level === undefined) return;
            var inputs = inputsOf(node);
            inputs.forEach(function (input, i) {
                var toY = inputs.length === 2 ? node.y + (i === 0 ? -10 : 10) : node.y;
                var fromX = input.x + gateWidth[input.circutType];
                var midX = node.x - 12;
                parts.push('<polyline class="wire" points="' + fromX + ',' + input.y + ' ' + midX + ',' + input.y + ' ' +
                    midX + ',' + toY + ' ' + node.x + ',' + toY + '" />');
            });
            parts.push(gateSymbol(node));
        });

        var width = 20 + maxLevel * 90 + gateWidth.OUTPUT + 20;
        var height = 50 * row + 10;
        container.innerHTML = '<svg class="logic-gates" xmlns="http://www.w3.org/2000/svg" width="' + width + '" height="' + height + '">' +
            parts.join('') + '</svg>';
    }

    function gateSymbol(node) {
        var x = node.x;
        var y = node.y;
        var shape;
        switch (node.circutType) {
            case 'AND':
                shape = '<path d="M' + x + ',' + (y - 20) + ' h20 a20,20 0 0 1 0,40 h-20 z" />';
                break;
            case 'OR':
                shape = '<path d="M' + x + ',' + (y - 20) + ' q12,20 0,40 q28,0 44,-20 q-16,-20 -44,-20 z" />';
                break;
            case 'NOT':
                shape = '<path d="M' + x + ',' + (y - 15) + ' L' + (x + 30) + ',' + y + ' L' + x + ',' + (y + 15) + ' z" />' +
                    '<circle cx="' + (x + 34) + '" cy="' + y + '" r="4" />';
                break;
            case 'INPUT':
                shape = '<text x="' + x + '" y="' + (y + 5) + '">' + node.inputVaraible + '</text>' +
                    '<line x1="' + (x + 14) + '" y1="' + y + '" x2="' + (x + 24) + '" y2="' + y + '" />';
                break;
            default:
                shape = '<line x1="' + x + '" y1="' + y + '" x2="' + (x + 12) + '" y2="' + y + '" />' +
                    '<text x="' + (x + 16) + '" y="' + (y + 5) + '">Output</text>';
        }
        return '<g class="gate gate-' + node.circutType.toLowerCase() + '">' + shape + '</g>';
    }

    /* ---------- K-map input pages ---------- */

    function kmapVars() {
        return kmapLetters.slice(0, kmapInput.n);
    }

    function inputValue(x, y) {
        var v = kmapInput.cells[x + ',' + y];
        return v === '1' ? 'O' : v === 'X' ? 'X' : '';
    }

    function drawKMapInput() {
        var canvas = byId('kmapInput');
        if (canvas) drawKMap(canvas, kmapVars(), inputValue, []);
    }

    // Sends the cells to SolveKmap and shows the groups, the expression, the truth table and the gates.
    function solveKMapInput() {
        var tiles = Object.keys(kmapInput.cells).map(function (key) {
            var xy = key.split(',');
            return { x: parseInt(xy[0], 10), y: parseInt(xy[1], 10), dontcare: kmapInput.cells[key] === 'X' };
        });
        var result = DotNet.invokeMethod('Boolean_Algebra', 'SolveKmap', { charSet: kmapVars(), tiles: tiles });

        var output = byId('kmapOutput');
        if (output) {
            drawKMap(output, kmapVars(), function (x, y) {
                var v = kmapInput.cells[x + ',' + y];
                return v || '0';
            }, result.kmapSolution);
        }
        var algebra = byId('kmapAlgebraAnswer');
        if (algebra) {
            algebra.removeAttribute('data-typeset');
            algebra.textContent = result.algebraLatex;
            RenderLatex();
        }
        var table = byId('truthtableLocation');
        if (table) table.innerHTML = result.truthTableHtml;
        drawGates(byId('logicgateLocation'), result.gateNodes);
    }

    // The variable count in #CharSetSize, kept to 1-4.
    function readCharSetSize() {
        var size = byId('CharSetSize');
        return Math.min(4, Math.max(1, parseInt(size && size.value, 10) || 4));
    }

    function KMapPageInit() {
        var size = byId('CharSetSize');
        var params = new URLSearchParams(location.search);
        var n = parseInt(params.get('vars'), 10);
        if (size && n >= 1 && n <= 4) size.value = n;
        kmapInput = { n: readCharSetSize(), cells: {} };

        // The shared cells: one character a cell, row by row: 0 empty, 1 a one, x don't care.
        var cells = params.get('cells') || '';
        var cols = 1 << Math.floor(kmapInput.n / 2);
        for (var i = 0; i < cells.length; i++) {
            var key = (i % cols + 1) + ',' + (Math.floor(i / cols) + 1);
            if (cells[i] === '1') kmapInput.cells[key] = '1';
            if (cells[i] === 'x') kmapInput.cells[key] = 'X';
        }

        var canvas = byId('kmapInput');
        if (canvas && !canvas.clickBound) {
            canvas.clickBound = true;
            canvas.addEventListener('click', function (e) {
                if (!canvas.kmap) return;
                var cell = cellAt(canvas, e);
                if (!cell) return;
                var key = cell.x + ',' + cell.y;
                var v = kmapInput.cells[key];
                if (!v) kmapInput.cells[key] = '1';
                else if (v === '1') kmapInput.cells[key] = 'X';
                else delete kmapInput.cells[key];
                drawKMapInput();
                solveKMapInput();
            });
        }
        drawKMapInput();
        solveKMapInput();
    }

    function CharSetSizeChange() {
        kmapInput = { n: readCharSetSize(), cells: {} };
        drawKMapInput();
        solveKMapInput();
    }

    function ShareKmapUrl() {
        var rows = 1 << Math.ceil(kmapInput.n / 2);
        var cols = 1 << Math.floor(kmapInput.n / 2);
        var cells = '';
        for (var y = 1; y <= rows; y++) {
            for (var x = 1; x <= cols; x++) {
                var v = kmapInput.cells[x + ',' + y];
                cells += v === '1' ? '1' : v === 'X' ? 'x' : '0';
            }
        }
        showLink(location.origin + location.pathname + '?vars=' + kmapInput.n + '&cells=' + cells);
    }

    return {
        BooleanAlgebraPageInit: BooleanAlgebraPageInit,
        GetQuestion: GetQuestion,
        SetInputText: SetInputText,
        AddCharToInput: AddCharToInput,
        AddCmdToInput: AddCmdToInput,
        MoveCursorLeft: MoveCursorLeft,
        MoveCursorRight: MoveCursorRight,
        KeyBackspace: KeyBackspace,
        Share: Share,
        RenderLatex: RenderLatex,
        RenderLatexList: RenderLatexList,
        KMapPageInit: KMapPageInit,
        CharSetSizeChange: CharSetSizeChange,
        ShareKmapUrl: ShareKmapUrl
    };
})();
