/*
 * Design-time settings for a calendar user step built on a grid instruction: template strings for
 * the calendar range, the selected date, blocked and read-only days, styling expressions, item
 * texts and blurbs. FindProblems checks each template against the variable space it is evaluated
 * in. Item texts see the source row members. Day expressions and blurbs see the extra variables
 * selectedDay (a date) and dayEntries (a table of the grid's output column names). Range and
 * selected date see only workflow variables. Once the base checks have also run, it caches the
 * workflow variable names the expressions use, leaving out the two special names and the source's
 * row members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Designer.Analysis;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Framework;
using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer.StepConfiguration.User.CalendarView
{
	[Serializable]
	[FriendlyName("Calendar")]
	[HelpKeyword( "flow-studio/applications/workflow/user-step/calendar" )]
	public class Calendar : GridInstruction
	{
		/// <summary>
		/// Day being rendered, offered to the styling, blocked, read-only and blurb expressions; it
		/// is filtered out of the cached names.
		/// </summary>
		private const string SELECTED_DAY_VARIABLE = "selectedDay";
		/// <summary>
		/// Table variable whose members are the grid's output column names, built by
		/// GetGridVariable.
		/// </summary>
		private const string DAY_ENTRIES_VARIABLE = "dayEntries";

		[EditAsTemplateString]
		[UnlocalizedCategory("Style")]
		[SpecialVariable(SELECTED_DAY_VARIABLE)]
		[HasDataSetReference(DAY_ENTRIES_VARIABLE, "Target")]
		[FriendlyName("Underlining Expression")]
		public string UnderliningExpression { get; set; }

		[EditAsTemplateString]
		[UnlocalizedCategory("Style")]
		[SpecialVariable(SELECTED_DAY_VARIABLE)]
		[HasDataSetReference(DAY_ENTRIES_VARIABLE, "Target")]
		[FriendlyName("Starring Expression")]
		public string StarringExpression { get; set; }

		[EditAsTemplateString]
		[UnlocalizedCategory("Configuration")]
		[FriendlyName("Calendar Start")]
		public string StartDate { get; set; }

		[EditAsTemplateString]
		[UnlocalizedCategory("Configuration")]
		[FriendlyName("Calendar End")]
		public string EndDate { get; set; }

		[EditAsTemplateString]
		[UnlocalizedCategory("Configuration")]
		[SpecialVariable(SELECTED_DAY_VARIABLE)]
		[FriendlyName("Unavailable Days")]
		public string BlockedDaysExpression { get; set; }

		[EditAsTemplateString]
		[UnlocalizedCategory("Configuration")]
		[FriendlyName("Selected Date")]
		public string SelectedDate { get; set; }

		[EditAsTemplateString]
		[UnlocalizedCategory("Configuration")]
		[SpecialVariable(SELECTED_DAY_VARIABLE)]
		[FriendlyName("Read-Only Days")]
		public string ReadOnlyDate { get; set; }

		[UnlocalizedCategory("Appearance")]
		[FriendlyName("Large Item Text")]
		[GridColumns]
		public DesignerLocalizedString LargeText { get; set; }

		[UnlocalizedCategory("Appearance")]
		[FriendlyName("Small Item Text")]
		[GridColumns]
		public DesignerLocalizedString SmallText { get; set; }

		[UnlocalizedCategory("Blurbs")]
		[SpecialVariable(SELECTED_DAY_VARIABLE)]
		[HasDataSetReference(DAY_ENTRIES_VARIABLE, "Target")]
		[FriendlyName("Blurbs")]
		public List<SubTaskItemBlurb> Blurbs { get; set; }

		/// <summary>
		/// Not serialized, so a new or deserialized instance has no list here until FindProblems
		/// has been enumerated to its end.
		/// </summary>
		[NonSerialized]
		private List<string> cachedSpecialVariableNames;
		internal List<string> CachedSpecialVariableNames
		{
			get
			{
				return cachedSpecialVariableNames;
			}
			private set
			{
				cachedSpecialVariableNames = value;
			}
		}

		/// <summary>
		/// Problems come out in a fixed order: item texts, the seven template properties, blurbs,
		/// the first-column check, then the base grid problems.
		/// </summary>
		public override IEnumerable<WorkflowProblem> FindProblems(IVariableSpace variableSpace, ImageItem parent, IEnvironment<IModule<Symbol>> modules)
		{
			// Chains the source row space with the workflow space, so item texts may use row
			// members as well as workflow variables.
			var rowVariableSpace = new ChainedVariableSpace(CreateSourceRowSpace(variableSpace), variableSpace);
			foreach (var problem in TemplateStringAnalysis.FindProblems(LargeText, rowVariableSpace, modules, parent, true))
				yield return problem.ToInstructionProblem(this, "LargeText");
			foreach (var problem in TemplateStringAnalysis.FindProblems(SmallText, rowVariableSpace, modules, parent, true))
				yield return problem.ToInstructionProblem(this, "SmallText");
			var selectedDay = new SimpleVariable(SELECTED_DAY_VARIABLE, SimpleType.Date);
			var gridVariable = GetGridVariable();
			// Same special space that GetVariableNames builds, so validation and name caching
			// resolve the same variables.
			var specialVariableSpace = new ChainedVariableSpace(new WorkflowVariableCollection( new WorkflowVariable[] { selectedDay, gridVariable } ), variableSpace );
			
			var underliningExpressionTemplate = FlowTextTemplate.Parse(UnderliningExpression);
			var starringExpressionTemplate = FlowTextTemplate.Parse(StarringExpression);

			var blockedDaysExpressionTemplate = FlowTextTemplate.Parse(BlockedDaysExpression);
			var readOnlyExpressionTemplate = FlowTextTemplate.Parse(ReadOnlyDate);
			
			var calendarStartParseTree = FlowTextTemplate.Parse(StartDate);
			var calendarEndParseTree = FlowTextTemplate.Parse(EndDate);
			var selectedDateParseTree = FlowTextTemplate.Parse(SelectedDate);

			foreach (var problem in underliningExpressionTemplate.FindProblems(specialVariableSpace, modules, parent))
				yield return problem.ToInstructionProblem(this, nameof(UnderliningExpression));
			foreach (var problem in starringExpressionTemplate.FindProblems(specialVariableSpace, modules, parent))
				yield return problem.ToInstructionProblem(this, nameof(StarringExpression));
			foreach (var problem in blockedDaysExpressionTemplate.FindProblems(specialVariableSpace, modules, parent))
				yield return problem.ToInstructionProblem(this, nameof(BlockedDaysExpression));
			foreach (var problem in readOnlyExpressionTemplate.FindProblems(specialVariableSpace, modules, parent))
				yield return problem.ToInstructionProblem(this, nameof(ReadOnlyDate));
			// Range and selected date are checked against the plain workflow space, so selectedDay
			// and dayEntries are not available to them.
			foreach (var problem in calendarStartParseTree.FindProblems(variableSpace, modules, parent))
				yield return problem.ToInstructionProblem(this, nameof(StartDate));
			foreach (var problem in calendarEndParseTree.FindProblems(variableSpace, modules, parent))
				yield return problem.ToInstructionProblem(this, nameof(EndDate));
			foreach (var problem in selectedDateParseTree.FindProblems(variableSpace, modules, parent))
				yield return problem.ToInstructionProblem(this, nameof(SelectedDate));

			// Only blurb values are checked here; titles are only scanned for variable names in
			// GetVariableNames.
			foreach(var blurb in Blurbs)
			{
				foreach(var problem in TemplateStringAnalysis.FindProblems(blurb.Value, specialVariableSpace, modules, parent, true))
					yield return problem.ToInstructionProblem(this, "Blurbs");
			}

			// An empty Columns list or a first column without a source both give the same blocker.
			var firstColumn = Columns.FirstOrDefault();
			if (firstColumn == null || firstColumn.SourceColumn == null)
				yield return WorkflowProblem.Blocker("No source column for calendar date selected", parent).ToInstructionProblem(this, "Columns");
			
			foreach (var problem in base.FindProblems(variableSpace, parent, modules))
				yield return problem;
			// As an iterator, this line runs only when the caller reads the sequence to its end;
			// stopping early keeps the previous cache.
			CachedSpecialVariableNames = GetVariableNames(variableSpace).ToList();
		}

		/// <summary>
		/// Collects workflow variable names referenced by the day expressions, item texts and
		/// blurbs, for CachedSpecialVariableNames.
		/// </summary>
		private IEnumerable<string> GetVariableNames(IVariableSpace variableSpace)
		{
			var names = new List<string>();
			var selectedDay = new SimpleVariable(SELECTED_DAY_VARIABLE, SimpleType.Date);
			var gridVariable = GetGridVariable();
			var specialVariableSpace = new ChainedVariableSpace(new WorkflowVariableCollection(new WorkflowVariable[] { selectedDay, gridVariable }), variableSpace);

			names.AddRange(GetVariableNamesForProperty(nameof(UnderliningExpression), specialVariableSpace));
			names.AddRange(GetVariableNamesForProperty(nameof(StarringExpression), specialVariableSpace));
			names.AddRange(GetVariableNamesForProperty(nameof(BlockedDaysExpression), specialVariableSpace));
			names.AddRange(GetVariableNamesForProperty(nameof(ReadOnlyDate), specialVariableSpace));
			
			// Stays empty when the source cannot be resolved; then item texts and blurbs are
			// skipped and no row names are filtered.
			var rowVariables = Enumerable.Empty<string>();
			if (SourceOrNull != null && variableSpace.CanResolve(SourceOrNull, true))
			{
				rowVariables = variableSpace.Resolve<TableVariable>(SourceOrNull).Members.Keys;
				var rowVariableSpace = new ChainedVariableSpace(new WorkflowVariableCollection(rowVariables), variableSpace);
				names.AddRange(GetVariableNamesForProperty(nameof(LargeText), rowVariableSpace));
				names.AddRange(GetVariableNamesForProperty(nameof(SmallText), rowVariableSpace));
				foreach(var blurb in Blurbs)
				{
					// Blurb titles and values are resolved against the special space, like the day
					// expressions.
					names.AddRange(GetVariableNamesForProperty(nameof(Blurbs), specialVariableSpace, blurb.Title));
					names.AddRange(GetVariableNamesForProperty(nameof(Blurbs), specialVariableSpace, blurb.Value));
				}
			}

			// Example: LargeText uses row member "Name" and workflow variable "customer", and
			// StarringExpression also uses "customer"; the result is just "customer".
			return names
				.Distinct()
				.Where(v => !rowVariables.Contains(v));
		}	

		/// <summary>
		/// Reads the named public property by reflection; a DesignerLocalizedString yields names
		/// from every localized text, any other value is cast to string.
		/// </summary>
		private IEnumerable<string> GetVariableNamesForProperty(string propertyName, IVariableSpace variableSpace)
		{
			var propValue = GetType().GetProperty(propertyName).GetValue(this);
			if(propValue is DesignerLocalizedString localizedString) 
				return localizedString.Strings.SelectMany(s => GetVariableNamesForTemplateString(s.Text, variableSpace));
			else
				return GetVariableNamesForTemplateString((string)propValue, variableSpace);
		}

		/// <summary>
		/// Scans the given localized value when present; otherwise falls back to the named property
		/// read with as string.
		/// </summary>
		private IEnumerable<string> GetVariableNamesForProperty(string propertyName, IVariableSpace variableSpace, DesignerLocalizedString value)
		{

			var sourceProp = GetType().GetProperty(propertyName).GetValue(this);

			if (value != null)
				return value.Strings.SelectMany(s => GetVariableNamesForTemplateString(s.Text, variableSpace));
			else
			{
				return GetVariableNamesForTemplateString(sourceProp as string, variableSpace);
			}
		}

		/// <summary>
		/// Parses the template and keeps the names of variables that resolve, dropping the two
		/// special names the calendar itself supplies.
		/// </summary>
		private IEnumerable<string> GetVariableNamesForTemplateString(string templateString, IVariableSpace specialVariableSpace)
		{
			var parse = FlowTextTemplate.Parse(templateString);
			var parseTreeVariables = parse.TryGetResolvedVariablesOrEmpty(specialVariableSpace);

			return parseTreeVariables
				.Where(v => v.Name != SELECTED_DAY_VARIABLE && v.Name != DAY_ENTRIES_VARIABLE)
				.Select(v => v.Name);
		}

		/// <summary>
		/// Skips columns with a null or empty output name and collapses duplicates: outputs "Date",
		/// "Title", "" and "Title" give dayEntries members Date and Title.
		/// </summary>
		private TableVariable GetGridVariable()
		{
			var rowVariables = Columns
				.Where(column => !string.IsNullOrEmpty(column.OutputName))
				.Select(column => column.OutputName)
				.Distinct();
			return new TableVariable(DAY_ENTRIES_VARIABLE, rowVariables);
		}
	}
}
