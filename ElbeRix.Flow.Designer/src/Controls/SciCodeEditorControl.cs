/*
 * Hosts a Scintilla text editor inside a panel and re-analyses its text in the background whenever
 * typing pauses. Text edits bump a generation counter and restart a 350 ms timer. When the timer
 * fires, Check parses and type-checks the text according to the bound CodeTypes value, then
 * publishes errors, hints, the result type and an autocomplete source, drawing squiggles for each
 * diagnostic. Typed letters or a dot also call Check directly, so the completion popup is built
 * from a fresh analysis. Bind must be called before any check of a program, module or expression,
 * because those checks invoke the modules delegate.
 */
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Icons;
using ElbeRix.Flow.Designer.Scripting;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Debugging;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Typing.Analysis;
using Engine.Scripting2.Typing.Tooling;
using ElbeRix.Flow.Designer.Properties;
using ElbeRix.Flow.Engine.Model.Variables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.CodeEditor;
using ScintillaNET;

namespace ElbeRix.Flow.Designer.Controls
{
    /// <summary>
    /// Provides a code editor control with syntax coloring, type checking and autocompletion.
    /// </summary>
    public class SciCodeEditorControl : UserControl
    {
        /// <summary>
        /// Selects which parser and type-checker overload Check uses; Program is the value used
        /// until Bind sets another.
        /// </summary>
        public enum CodeTypes
        {
            Module,
            Program,
            Expression,
            TypeExpression
        }

        private IVariableSpace variableSpace;
        private Scintilla scintilla;
        /// <summary>
        /// Only read by Check; changing it without re-checking leaves the old diagnostics in place.
        /// </summary>
        private CodeTypes codeType = CodeTypes.Program;
        /// <summary>
        /// Passed to the type checker only for the Expression kind, as the type the expression
        /// should produce.
        /// </summary>
        private global::Engine.Scripting2.Typing.Tau expectedType;

        /// <summary>
        /// Generation counter, incremented on every real text change; Check compares it before and
        /// after its await to drop results for text that has since changed.
        /// </summary>
        private long gen;

        /// <summary>
        /// Document offset where the current hover tip was opened; it stays at -1 until the first
        /// tip is shown and suppresses re-showing at the same offset.
        /// </summary>
        private int currentCallTipLocation = -1;

        private System.Windows.Forms.Timer typingTimer;
        /// <summary>
        /// Builds a module environment; Check applies it to the empty environment to supply modules
        /// for variable lookup, and the program checker also receives it directly.
        /// </summary>
        private Func<IEnvironment<IModule<Symbol>>, IEnvironment<IModule<Symbol>>> modules;

        /// <summary>
        /// Start out as empty collections so hover lookups and CurrentErrors work before the first
        /// analysis completes.
        /// </summary>
        private IReadOnlyCollection<Located<TypeError>> _currentErrors = Array.Empty<Located<TypeError>>();
        private IReadOnlyCollection<Located<TypeHint>> _currentHints = Array.Empty<Located<TypeHint>>();
        /// <summary>
        /// Written when a check's results are accepted; completion popups use the local source from
        /// that same check, not this field.
        /// </summary>
        private IAutoCompleteSource _currentAutoCompleteSource;

        /// <summary>
        /// Indicator and style slots within Scintilla's numbered tables; errors and warnings need
        /// different indicators so each gets its own colour.
        /// </summary>
        private const int ErrorIndicator = 8;
        private const int WarningIndicator = 14;
        private const int AnnotationStyle = 12;
        private const int LineNumberStyle = 33;

        /// <summary>
        /// Marker numbers double as bit positions in the symbol margin mask set in the constructor.
        /// </summary>
        private const int AssertionErrorMarker = 0;
        private const int AssertionSucceededMarker = 1;

        private IContainer components;
        private Panel panel;

        public SciCodeEditorControl()
        {
            // In design mode the constructor stops after the layout, so the editor and the timer
            // stay null and any member that touches them would fail.
            InitializeComponent();

            if (DesignMode)
            {
                return;
            }

            typingTimer = new System.Windows.Forms.Timer();
            // Debounce delay: each edit restarts the timer, so analysis runs only after 350 ms
            // without a text change.
            typingTimer.Interval = 350;
            typingTimer.Tick += TypingTimer_Tick;

            scintilla = new Scintilla();
            scintilla.Dock = DockStyle.Fill;
            panel.Controls.Add(scintilla);

            scintilla.IsBraceMatching = true;

            // Resetting clears any preset indicator styles before the squiggle indicators are
            // configured.
            scintilla.Indicators.Reset();
            scintilla.Indicators[ErrorIndicator].Style = IndicatorStyle.Squiggle;
            scintilla.Indicators[ErrorIndicator].Color = Color.Red;
            scintilla.Indicators[WarningIndicator].Style = IndicatorStyle.Squiggle;
            scintilla.Indicators[WarningIndicator].Color = Color.Green;

            scintilla.Styles[AnnotationStyle].Size = 6f;
            scintilla.Styles[AnnotationStyle].ForeColor = Color.Gray;

            scintilla.Markers[AssertionSucceededMarker].Symbol = MarkerSymbol.Pixmap;
            scintilla.Markers[AssertionSucceededMarker].SetImage(ToBitmapOnWhiteBackground(GetCheckIcon()));
            scintilla.Markers[AssertionErrorMarker].Symbol = MarkerSymbol.Pixmap;
            scintilla.Markers[AssertionErrorMarker].SetImage(ToBitmapOnWhiteBackground(GetErrorIcon()));

            scintilla.BorderStyle = BorderStyle.FixedSingle;

            // Margin 1 shows line numbers and has mask 0, so no markers are drawn in it.
            var lineNumberMargin = scintilla.Margins[1];
            lineNumberMargin.Width = 40;
            lineNumberMargin.Type = MarginType.Number;
            lineNumberMargin.Mask = 0;

            var markerMargin = scintilla.Margins[2];
            markerMargin.Width = 22;
            markerMargin.Type = MarginType.Symbol;
            // Mask bits 0 and 1 (value 3) route both assertion markers into this margin only.
            markerMargin.Mask = (1 << AssertionErrorMarker) | (1 << AssertionSucceededMarker);
            markerMargin.IsMarkerMargin = true;

            // With AutoHide off, the popup stays open while typing narrows the list; CharAdded and
            // AutoCompleteAccepted decide when it closes.
            scintilla.AutoComplete.AutoHide = false;
            scintilla.AutoComplete.IsCaseSensitive = false;

            scintilla.Indentation.SmartIndentType = SmartIndent.CPP2;
            scintilla.Indentation.TabIndents = true;
            scintilla.Indentation.UseTabs = false;
            scintilla.Indentation.IndentWidth = 4;
            scintilla.Indentation.BackspaceUnindents = true;

            scintilla.TextChanged += Scintilla_TextChanged;
            scintilla.CharAdded += Scintilla_CharAdded;
            scintilla.DwellStart += Scintilla_DwellStart;
            // A dwell is reported after the pointer rests 300 ms, which drives the diagnostic
            // hover tips.
            scintilla.NativeInterface.SetMouseDwellTime(300);
            scintilla.AutoCompleteAccepted += Scintilla_AutoCompleteAccepted;
            scintilla.DwellEnd += Scintilla_DwellEnd;
            scintilla.SelectionChanged += Scintilla_SelectionChanged;

            scintilla.Update();

            // Colouring and images are applied last, once the control and its events exist.
            InitSyntaxColoring(scintilla, Color.White);
            InitAutoCompleteImages();
        }

        /// <summary>
        /// Runs the analysis on the current text, ignoring any failure.
        /// </summary>
        public void CheckForErrors()
        {
            // Check is asynchronous; its returned task is not awaited here.
            try
            {
                Check();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets the errors found by the last analysis.
        /// </summary>
        public IReadOnlyCollection<Located<TypeError>> CurrentErrors => _currentErrors;

        /// <summary>
        /// Raised whenever new diagnostics (errors/warnings) are available after analysis.
        /// </summary>
        public event EventHandler<IReadOnlyCollection<Located<TypeError>>> DiagnosticAvailable;

        /// <summary>
        /// Raised when a type expression is parsed successfully.
        /// </summary>
        public event EventHandler<Tau> ParsedTypeAvailable;

        /// <summary>
        /// Raised when a full program is parsed successfully.
        /// </summary>
        public event EventHandler<FlowProgram> ParsedProgramAvailable;

        /// <summary>
        /// Raised when an expression is parsed successfully.
        /// </summary>
        public event EventHandler<FlowExpression> ParsedExpressionAvailable;

        /// <summary>
        /// Raised whenever the text in the editor changes.
        /// </summary>
        public event EventHandler TextChanged;

        /// <summary>
        /// Exposes the inner editor to code in the same assembly; it is null when constructed in
        /// design mode.
        /// </summary>
        internal Scintilla Scintilla => scintilla;

        /// <summary>
        /// Raised after successful type-checking with the inferred result type of the code, or <see langword="null"/>
        /// if the result could not be inferred.
        /// </summary>
        public event EventHandler<Maybe<Tau>> ResultTypeChanged;

        /// <summary>
        /// Gets or sets the plain text of the editor.
        /// </summary>
        public string Text
        {
            // Hides the inherited Text and reads and writes the inner editor directly; setting it
            // raises the editor's text-changed event and therefore schedules a check.
            get => scintilla.Text;
            set => scintilla.Text = value;
        }

        /// <summary>
        /// Sets the variable space that should be used by the analysis.
        /// Triggers immediate re-check.
        /// </summary>
        /// <param name="variableSpace">The variable space that represents available variables.</param>
        public void SetVariableSpace(IVariableSpace variableSpace)
        {
            this.variableSpace = variableSpace;

            // Check is started without awaiting, so the method returns before the new diagnostics
            // are available.
            Check();
        }

        /// <summary>
        /// Binds the editor to a code string and type context.
        /// </summary>
        /// <param name="code">The initial code to show.</param>
        /// <param name="type">The type of code editing (module, program, expression, etc.).</param>
        /// <param name="variableSpace">The variable space to use for analysis.</param>
        /// <param name="modules">A function that creates a type checking environment from previously parsed modules.</param>
        /// <param name="expectedType">The expected result type when editing expressions (may be null).</param>
        public void Bind(
            string code,
            CodeTypes type,
            IVariableSpace variableSpace,
            Func<IEnvironment<IModule<Symbol>>, IEnvironment<IModule<Symbol>>> modules,
            Tau expectedType)
        {
            this.codeType = type;
            this.variableSpace = variableSpace;
            this.expectedType = expectedType;
            this.modules = modules;

            // Assigning the text schedules a debounced check through Scintilla_TextChanged instead
            // of checking immediately, so the other fields are set first.
            scintilla.Text = code;
        }

        /// <summary>
        /// Gets the kind of code being edited.
        /// </summary>
        public CodeTypes CodeType => this.codeType;

        /// <summary>
        /// A 32-bit RGB bitmap has no alpha channel, so transparent icon pixels come out white
        /// after drawing onto the cleared canvas.
        /// </summary>
        private static Bitmap ToBitmapOnWhiteBackground(Image image)
        {
            var bmp = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppRgb);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.DrawImage(image, 0, 0);
            }
            return bmp;
        }

        /// <summary>
        /// Static list built once and shared by every editor instance; each instance still
        /// registers it with its own Scintilla.
        /// </summary>
        private static List<Bitmap> _autocompleteImages;

        private void InitAutoCompleteImages()
        {
            if (_autocompleteImages == null)
            {
                // The list order fixes each image's index and must match IconIndex, which ToString
                // appends after '?'.
                _autocompleteImages = new List<Bitmap>
                {
                    ToBitmapOnWhiteBackground(ScriptEditorIcons.VariableIcon),
                    ToBitmapOnWhiteBackground(ScriptEditorIcons.RecordIcon),
                    ToBitmapOnWhiteBackground(ScriptEditorIcons.TableIcon),
                    ToBitmapOnWhiteBackground(ScriptEditorIcons.SequenceIcon),
                    ToBitmapOnWhiteBackground(ScriptEditorIcons.UntypedIcon),
                    ToBitmapOnWhiteBackground(ScriptEditorIcons.FunctionIcon),
                    ToBitmapOnWhiteBackground(ScriptEditorIcons.ModuleIcon),
                    ToBitmapOnWhiteBackground(ScriptEditorIcons.KeywordIcon),
                    ToBitmapOnWhiteBackground(ScriptEditorIcons.TypeIcon),
                    ToBitmapOnWhiteBackground(ScriptEditorIcons.MemberIcon),
                };
            }
            scintilla.AutoComplete.RegisterImages(_autocompleteImages);
        }

        /// <summary>
        /// icon names for autocomplete images
        /// </summary>
        private enum IconIndex
        {
            Variable,
            Record,
            Table,
            Sequence,
            Untyped,
            Function,
            Module,
            Keyword,
            Type,
            Field,
        }

        /// <summary>
        /// Used only to scan backwards to the start of the word being typed; digits and '$' end the
        /// scan.
        /// </summary>
        private bool IsIdenChar(char c)
        {
            return char.IsLetter(c) || c == '_';
        }

        /// <summary>
        /// Set when a keystroke asks Check to show completions; cleared after Check shows them, on
        /// acceptance, or by any other typed character.
        /// </summary>
        bool _autoCompleteRequested;
        /// <summary>
        /// Document offset completions are requested for: the dot itself for member access, or the
        /// start of the current word.
        /// </summary>
        int _autoCompleteRequestPosition;

        private async void Scintilla_CharAdded(object sender, CharAddedEventArgs e)
        {
            // CurrentPos is already past the inserted character, so pos - 1 is that character's
            // offset.
            int pos = scintilla.CurrentPos;
            char ch = e.Ch;

            // Example: typing 'c' after " ab" at offset 10 leaves pos 13 and the scan stops at
            // 'a', giving startOfWord 11.
            int startOfWord = pos;
            while (startOfWord > 0 && IsIdenChar(scintilla.CharAt(startOfWord - 1)))
            {
                startOfWord--;
            }

            if (ch == '.')
            {
                // A dot ends the current name, so any open list is closed before member
                // completions are requested.
                if (scintilla.AutoComplete.IsActive) { scintilla.AutoComplete.Cancel(); }

                _autoCompleteRequested = true;
                _autoCompleteRequestPosition = pos - 1;

                // Not awaited; the check reads the flag and position when its analysis finishes
                // and shows the list then.
                Check();

                return;
            }

            if (char.IsLetter(ch) || ch == '_' || ch == '$')
            {
                // Only the first letter of a word starts a request; later letters just filter the
                // list already open or pending.
                if (!_autoCompleteRequested && !scintilla.AutoComplete.IsActive)
                {
                    _autoCompleteRequested = true;
                    _autoCompleteRequestPosition = startOfWord;

                    Check();
                }

                return;
            }

            // Any other character, such as a space or operator, drops a pending request and closes
            // the popup.
            _autoCompleteRequested = false;
            scintilla.AutoComplete.Cancel();
        }

        /// <summary>
        /// Formats an item as "name?index", where the suffix picks the registered image; for
        /// example a function named f with IconIndex.Function (5) becomes "f?5".
        /// </summary>
        private string ToString(AutoCompleteItem item)
        {
            if (item.IsModule())
            {
                return item.Name + "?" + (int)IconIndex.Module;
            }
            if (item.IsKeyword())
            {
                return item.Name + "?" + (int)IconIndex.Keyword;
            }
            if (item.IsType())
            {
                return item.Name + "?" + (int)IconIndex.Type;
            }
            if (item.IsField())
            {
                // Field names are trimmed before use; other kinds keep the name as given.
                return item.Name.Trim() + "?" + (int)IconIndex.Field;
            }

            if (item.IsValue(out Tau m))
            {
                if (m.IsFunction(out _))
                {
                    return item.Name + "?" + (int)IconIndex.Function;
                }
                if (m.IsRecord(out _))
                {
                    return item.Name + "?" + (int)IconIndex.Record;
                }
                // A sequence of records is shown with the table icon and must be tested before the
                // plain sequence case.
                if (m.IsSequence(out var elem) && elem.IsRecord(out _))
                {
                    return item.Name + "?" + (int)IconIndex.Table;
                }
                if (m.IsSequence(out _))
                {
                    return item.Name + "?" + (int)IconIndex.Sequence;
                }
                // Queryable values also use the table icon; any other value type gets the untyped
                // icon.
                if (m.IsQueryable(out var _, out _))
                {
                    return item.Name + "?" + (int)IconIndex.Table;
                }
                return item.Name + "?" + (int)IconIndex.Untyped;
            }

            // Items of no recognised kind get no suffix and are shown without an image.
            return item.Name;
        }

        private IEnumerable<AutoCompleteItem> FindDotHints(int pos,IAutoCompleteSource source)
        {
            // Names that FunctionHiding reports as hidden are left out of the list.
            return source.GetItems(pos).Where(i => !FunctionHiding.IsHidden(i.Name)) ?? Enumerable.Empty<AutoCompleteItem>();
        }

        private void Scintilla_DwellStart(object sender, ScintillaMouseEventArgs e)
        {
            var s = scintilla;

            // Returns -1 when the pointer is not close to any text, in which case no tip is shown.
            int location = s.PositionFromPointClose(e.X, e.Y);

            if (location == -1)
            {
                return;
            }

            // Avoids rebuilding the tip while the pointer rests again at the offset already
            // showing one.
            if (location == currentCallTipLocation)
            {
                return;
            }

            if (_currentErrors == null || _currentHints == null)
            {
                return;
            }

            // Collects every error and type hint whose located range contains the offset, so
            // overlapping diagnostics appear together.
            var errors = _currentErrors
                .Where(err => err.Contains(location))
                .ToList();

            var hints = _currentHints
                .Where(hint => hint.Contains(location))
                .ToList();

            if (!errors.Any() && !hints.Any())
            {
                return;
            }

            // Errors come first, then hints as "name: type name", each separated by a blank line.
            var items = errors.Select(a => a.Item.Message)
                .Concat(hints.Select(h => h.Item.Name + ": " + h.Item.Type.Type.Name));

            currentCallTipLocation = location;
            s.CallTip.Message = string.Join(Environment.NewLine + Environment.NewLine, items);
            s.CallTip.BackColor = Color.LightYellow;
            s.CallTip.Show(location);
        }
        private void Scintilla_DwellEnd(object sender, ScintillaMouseEventArgs e)
        {
            // Closing the tip does not reset currentCallTipLocation.
            scintilla.CallTip.Cancel();
        }

        /// <summary>
        /// Selects the given range of text in the editor.
        /// </summary>
        /// <param name="start">Start position (UTF-16 index).</param>
        /// <param name="length">Length in characters (UTF-16).</param>
        public void Select(int start, int length)
        {
            // Start is set before Length so the length is measured from the new start; the caret
            // is then scrolled into view and the editor focused.
            scintilla.Selection.Start = start;
            scintilla.Selection.Length = length;
            scintilla.Scrolling.ScrollToCaret();
            scintilla.Focus();
        }

        /// <summary>
        /// Initializes syntax coloring and lexer settings.
        /// </summary>
        /// <param name="scintilla">The target Scintilla instance.</param>
        /// <param name="backgroundColor">The background color to use.</param>
        public static void InitSyntaxColoring(Scintilla scintilla, Color backgroundColor)
        {
            scintilla.Lexing.Lexer = Lexer.CppNoCase;

            // The defaults are reset and set first because ClearAll copies the default style to
            // every style, which must happen before individual styles are coloured.
            scintilla.Styles.ResetDefault();
            scintilla.Styles[StylesCommon.Default].Font = new Font("Consolas", 12f);
            scintilla.Styles[StylesCommon.Default].BackColor = backgroundColor;
            scintilla.Styles[StylesCommon.Default].ForeColor = Color.Black;

            scintilla.Styles.ClearAll();

            // StyleNameMap turns the C++ lexer's style names into style numbers; WORD and WORD2
            // colour the two keyword lists set below.
            scintilla.Styles[scintilla.Lexing.StyleNameMap["WORD"]].ForeColor = Color.FromArgb(0x24, 0x4b, 0xb5);
            scintilla.Styles[scintilla.Lexing.StyleNameMap["WORD2"]].ForeColor = Color.DarkViolet;
            scintilla.Styles[scintilla.Lexing.StyleNameMap["NUMBER"]].ForeColor = Color.DarkCyan;
            scintilla.Styles[scintilla.Lexing.StyleNameMap["STRING"]].ForeColor = Color.DarkRed;
            scintilla.Styles[scintilla.Lexing.StyleNameMap["VERBATIM"]].ForeColor = Color.DarkRed;
            scintilla.Styles[scintilla.Lexing.StyleNameMap["CHARACTER"]].ForeColor = Color.DarkRed;
            scintilla.Styles[scintilla.Lexing.StyleNameMap["COMMENT"]].ForeColor = Color.Green;
            scintilla.Styles[scintilla.Lexing.StyleNameMap["COMMENTLINE"]].ForeColor = Color.Green;
            scintilla.Styles[scintilla.Lexing.StyleNameMap["BRACELIGHT"]].BackColor = Color.FromArgb(235, 235, 235);
            scintilla.Styles[scintilla.Lexing.StyleNameMap["PREPROCESSOR"]].Size += 2;

            scintilla.Styles[126].ForeColor = (Color.BurlyWood);
          
            // Keyword list 0 holds the language keywords coloured with the WORD style; the lexer
            // ignores case.
            scintilla.Lexing.SetKeywords(0,
                "assert expand yield given private open do default with new true false null otherwise let set not like " +
                "return if else elseif case when then end type self function where except select from is mod as and or for in " +
                "order by desc asc while break continue error left right join inner outer on distinct group"
            );

            // Keyword list 1 holds type names coloured with the WORD2 style.
            scintilla.Lexing.SetKeywords(1,
                "text number boolean datetime any datetime unknown nothing primitive binary"
            );

            scintilla.Styles.LineNumber.ForeColor = Color.LightGray;
            scintilla.Styles.LineNumber.BackColor = backgroundColor;

            // Makes the C++ lexer treat back-quoted text as strings.
            scintilla.Lexing.SetProperty("lexer.cpp.backquoted.strings", "1");
        }

        private void Scintilla_SelectionChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Last text seen by Scintilla_TextChanged, used to ignore notifications where the text did
        /// not actually change.
        /// </summary>
        string _prevText;

        private void Scintilla_TextChanged(object sender, EventArgs e)
        {
            var text = this.scintilla.Text;
            if (text == _prevText)
            {
                return;
            }

            // Sender is the inner Scintilla, not this control.
            TextChanged?.Invoke(sender, EventArgs.Empty);

            // Assertion markers belong to the text they were set for, so any edit removes them.
            ClearAssertionMarkers();

            gen += 1;
            _prevText = text;
            // Stopping and restarting resets the countdown, so a check runs 350 ms after the last
            // change only.
            if (typingTimer.Enabled)
            {
                typingTimer.Stop();
            }
            typingTimer.Start();
        }

        /// <summary>
        /// Gets or sets the runtime capabilities passed to the type checker.
        /// </summary>
        public RuntimeCapabilities RuntimeCapabilities { get; set; }

        private async Task<bool> Check()
        {
            // Captured before any await so that a later text change can be detected once analysis
            // finishes.
            var genWhenChecking = gen;
            var source = scintilla.Text;

            IAutoCompleteSource autoCompleteSource;
            IReadOnlyCollection<Located<TypeError>> errors;
            IReadOnlyCollection<Located<TypeHint>> hints;
            Maybe<Tau> resultType;
            if (codeType == CodeTypes.Program)
            {
                // Parsing and type checking run on a thread-pool task; the rest of the method
                // resumes afterwards in the caller's synchronisation context.
                var (program, result) = await Task.Run(() =>
                {
                    var p = ExpressionParser.Instance.ParseProgram(source);
                    return (p,
                        TypeChecker.Check(
                            p,
                            (env) => env.Extend<Symbol>(new VariableSpaceEnvironment(variableSpace, modules(EmptyEnvironment<IModule<Symbol>>.Instance))),
                            (cons) => cons,
                            modules,
                            RuntimeCapabilities,
                            false,
                            false
                    ));
                });

                autoCompleteSource = new ProgramAutoCompleteSource(program, result);
                errors = result.Errors;
                hints = result.Hints;
                resultType = result.ReturnType;

                // The parsed events fire before the generation check, so subscribers may receive
                // results for text that has since changed.
                ParsedProgramAvailable?.Invoke(this, program);
            }
            else if (codeType == CodeTypes.Module)
            {
                var (module, result) = await Task.Run(() =>
                {
                    // The module is parsed under the fixed name "Module" with a null environment;
                    // this branch raises no parsed event.
                    var m = ExpressionParser.Instance.ParseModule("Module", source, (IEnvironment<Symbol>)null);
                    return (m,
                        TypeChecker.Check(m, new VariableSpaceEnvironment(variableSpace, modules(EmptyEnvironment<IModule<Symbol>>.Instance)))
                    );
                });

                autoCompleteSource = new ProgramAutoCompleteSource(module.Program, result);
                errors = result.Errors;
                hints = result.Hints;
                resultType = result.ReturnType;
            }
            else if (codeType == CodeTypes.TypeExpression)
            {
                var (parsed, result) = await Task.Run(() =>
                {
                    FlowType type = ExpressionParser.Instance.ParseType(source);
                    // Type expressions are checked with a null type-constructor environment, and
                    // the checked type is both raised and used as the result type.
                    return (type, TypeChecker.Check(type, (IEnvironment<TypeConstructor>)null));
                });

                ParsedTypeAvailable?.Invoke(this, result.Type);

                autoCompleteSource = new TypeAutoCompleteSource(parsed, result);
                errors = result.Errors;
                hints = result.Hints;
                resultType = (Maybe<Tau>)result.Type;
            }
            else
            {
                var (expr, result) = await Task.Run(() =>
                {
                    var e = ExpressionParser.Instance.ParseExpression(source);
                    // The expected type from Bind is passed here, so a mismatch shows up among the
                    // errors.
                    return (e, TypeChecker.Check(e, new VariableSpaceEnvironment(variableSpace, modules(EmptyEnvironment<IModule<Symbol>>.Instance)), expectedType));
                });

                ParsedExpressionAvailable?.Invoke(this, expr);

                autoCompleteSource = new ExpressionAutoCompleteSource(expr, result);
                errors = result.Errors;
                hints = result.Hints;
                resultType = (Maybe<Tau>)result.Type;
            }

            // Completions are shown before the generation check, so a pending request is served
            // even when the rest of these results are discarded.
            if (_autoCompleteRequested)
            {
                // Re-reads the current text at the saved offset: a dot there means member
                // completion from that offset with nothing typed yet.
                if (scintilla.CharAt(_autoCompleteRequestPosition) == '.')
                {
                    var completions = FindDotHints(_autoCompleteRequestPosition, autoCompleteSource);

                    if (completions.Any())
                    {
                        scintilla.AutoComplete.Show(0, completions.Select(
                            ToString).OrderBy(n => n)
                        );
                    }
                }
                else
                {
                    var completions = autoCompleteSource
                        .GetItems(_autoCompleteRequestPosition)
                        .Where(i => !FunctionHiding.IsHidden(i.Name))
                        .Select(
                            ToString).OrderBy(a => a)
                        .ToArray();
                    // Length already typed since the word start, so Scintilla can match it; for
                    // example a request at 11 with the caret at 13 gives 2.
                    var typedLength = scintilla.CurrentPos - _autoCompleteRequestPosition;
                    if (completions.Any())
                    {
                        scintilla.AutoComplete.Show(typedLength, completions);
                    }
                }

                _autoCompleteRequested = false;
            }

            // A newer edit arrived while analysing; returning false keeps the previous diagnostics
            // and skips the result-type event.
            if (genWhenChecking != gen)
            {
                return false;
            }

            // Errors and hints are stored together so hover tips always come from the same check.
            _currentAutoCompleteSource = autoCompleteSource;
            _currentErrors = errors;
            _currentHints = hints;

            ResultTypeChanged?.Invoke(this, resultType);

            // Update indicators/markers

            using (var range = this.scintilla.GetRange(0, this.scintilla.TextLength))
            {
                // Clears the error and warning indicators over the whole text before every current
                // error is redrawn.
                range.ClearIndicator(8);
                range.ClearIndicator(WarningIndicator);

                foreach (var err in _currentErrors)
                {
                    int ind = ErrorIndicator;
                    // Warnings get the green squiggle; any other level keeps the red one.
                    if (err.Item.Level == ErrorLevel.Warning) ind = WarningIndicator;
                    // GetRange takes a start and end offset, so the end is start plus length.
                    using (var r = this.scintilla.GetRange(err.Start, (err.Start + err.Length)))
                    {
                        r.SetIndicator(ind, 1);
                    }
                }
            }

            return true;
        }

        private async void TypingTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each pause in typing produce a single check.
            typingTimer.Stop();
            await Check();
            if (_currentErrors != null)
            {
                // notify diagnostics subscribers
                DiagnosticAvailable?.Invoke(this, _currentErrors);
            }
        }

        /// <summary>
        /// Clears all assertion markers
        /// </summary>
        public void ClearAssertionMarkers()
        {
            scintilla.Markers.DeleteAll(AssertionErrorMarker);
            scintilla.Markers.DeleteAll(AssertionSucceededMarker);
        }

        /// <summary>
        /// Draws an indicator that corresponds to the assertion result
        /// </summary>
        public void SetAssertionMarker(AssertionResult result)
        {
            var sci = this.scintilla;
            // Picks the first line ending at or after the message start, which is the line
            // containing that offset; an offset past the last line gives no marker.
            var line = sci.Lines.OfType<Line>().FirstOrDefault(
                l => l.EndPosition >= result.Message.Start
            );
            if (line == null) return;

            if (result.Succeeded)
            {
                line.AddMarker(AssertionSucceededMarker);
            }
            else
            {
                line.AddMarker(AssertionErrorMarker);
            }
        }

        /// <summary>
        /// Called when an autocompletion occurs
        /// </summary>
        private void Scintilla_AutoCompleteAccepted(object sender, AutoCompleteAcceptedEventArgs e)
        {
            // Clears a pending request so an accepted item does not reopen the list from a check
            // still in progress.
            _autoCompleteRequested = false;
        }

        private Bitmap GetCheckIcon()
        {
            return new Bitmap(ScriptEditorIcons.Check);
        }

        private Bitmap GetErrorIcon()
        {
            // Copies the error resource at its own size into a new bitmap.
            return new Bitmap(Resources.error,new Size(Resources.error.Width,Resources.error.Height));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel = new Panel();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.Dock = DockStyle.Fill;
            this.panel.Location = new Point(0, 0);
            this.panel.Name = "panel";
            this.panel.Size = new Size(488, 303);
            this.panel.TabIndex = 0;
            // 
            // SciCodeEditorControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panel);
            this.Name = "SciCodeEditorControl";
            this.Size = new Size(488, 303);
            this.ResumeLayout(false);
        }
    }
}
