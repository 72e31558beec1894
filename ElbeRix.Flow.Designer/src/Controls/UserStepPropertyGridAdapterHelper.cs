/*
 * Builds the property-grid editor controls for user-step properties and keeps each one in sync
 * with its object. Each factory reads the current value through the row's PropertyInfo, binds a
 * control to it, and writes edits back with PropertyInfo.SetValue before calling
 * NotifyPropertyValueChanged on the adapter. The code editor's tokenizer is narrowed to a smaller
 * variable space in three ways: a table named by a scope property, calendar special variables, or
 * grid row variables. Handlers registered on the adapter rebuild that space whenever the scope
 * property, "Columns" or "Target" changes.
 */
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.SplitButtonControls;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Designer.Controls.UserStepProperties;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.StepConfiguration.User.CalendarView;
using ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Flow.Icons;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Engine.Scripting2;

namespace ElbeRix.Flow.Designer.Controls
{
	public static class UserStepPropertyGridAdapterHelper
	{
		public static void CreateVariableOrExpressionControl(object owner, ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, IVariableSpace variableSpace)
		{
			VariableOrExpressionControl variableOrExpressionControl = new VariableOrExpressionControl();
			// A direct cast, so a property value of any other type throws InvalidCastException
			// here.
			VariableOrExpression valueOrExpression = (VariableOrExpression)e.PropertyInfo.GetValue(e.Owner, null);
			variableOrExpressionControl.Bind(valueOrExpression, variableSpace);
			variableOrExpressionControl.ValueOrExpressionChanged += delegate
			{
				e.PropertyInfo.SetValue(e.Owner, variableOrExpressionControl.ValueOrExpression, null);
				adapter.NotifyPropertyValueChanged(e.PropertyInfo, e.Owner);
			};
			e.Control = variableOrExpressionControl;
		}

		public static void CreateCodeEditorControl(object owner, ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, IVariableSpace variableSpace, IMaybe<IVariableSpace> otherControlOutput)
		{
			CodeEditorControl editor = new CodeEditorControl();
			// The value is read with `as string`, so a non-string value reaches Parse as null. If
			// Parse returns null, the editor starts empty.
			TemplateString templateString = TemplateString.Parse(e.PropertyInfo.GetValue(e.Owner, null) as string);
			editor.HasBorder = false;
			editor.Text = ((templateString != null) ? ((object)templateString).ToString() : "");
			// This first tokenizer sees the whole variable space. Each ConfigureTokenizer call
			// below replaces it, and the last call to run decides what the editor offers.
			editor.Tokenizer = new TemplateStringTokenizer(variableSpace, null, EmptyEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>>.Instance, TokenizerType.FlowScript);
			editor.TextChanged += delegate
			{
				e.PropertyInfo.SetValue(e.Owner, editor.Text, null);
				adapter.NotifyPropertyValueChanged(e.PropertyInfo, e.Owner);
			};
			editor.ConfigureStandardBehaviour();
			// The attribute names another property on the owner whose value picks a table
			// variable. Only that table's columns are then offered to the editor.
			VariableStringScopeAttribute variableStringScopeAttribute = e.PropertyInfo.GetCustomAttributes(inherit: true).FirstOrDefault((object a) => a is VariableStringScopeAttribute) as VariableStringScopeAttribute;
			if (variableStringScopeAttribute != null)
			{
				// Registration comes before the current value is read, so later edits to the scope
				// property also reconfigure the tokenizer.
				adapter.RegisterForPropertyChangeNotification(variableStringScopeAttribute.ScopePropertyName, delegate(object x)
				{
					editor.ConfigureTokenizer(GetScopedVariableSpace(variableSpace, x), EmptyEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>>.Instance);
				});
				// First throws InvalidOperationException if the owner has no public property with
				// the scope property's name.
				object v = owner.GetType().GetProperties().First((PropertyInfo p) => p.Name == variableStringScopeAttribute.ScopePropertyName)
					.GetValue(owner);
				IVariableSpace scopedVariableSpace = GetScopedVariableSpace(variableSpace, v);
				editor.ConfigureTokenizer(scopedVariableSpace, EmptyEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>>.Instance);
			}
			// This does nothing unless the property carries SpecialVariableAttribute.
			UpdateCalendarVariableSpace(e, adapter, variableSpace, owner as Calendar, delegate(IVariableSpace space)
			{
				editor.ConfigureTokenizer(space, EmptyEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>>.Instance);
			});
			GridInstruction grid = owner as GridInstruction;
			// Calendars were handled by the calendar call above, so they skip the grid-row space.
			// Otherwise that space would replace the calendar's chained space.
			if (grid != null && !(owner is Calendar))
			{
				UpdateGridVariableSpace(e, adapter, variableSpace, grid, delegate(IVariableSpace space)
				{
					editor.ConfigureTokenizer(space, EmptyEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>>.Instance);
				});
			}
			e.Control = editor;
			e.Image = (ScriptEditorIcons.FlowScriptIcon);
		}

		/// <summary>
		/// Tries three sources in order and returns the first table found, narrowed to that table's
		/// subspace. The sources are a resolvable DesignerVariableUsage, a text template whose
		/// return variable is a table, and a VariableOrExpression that resolves to a table.
		/// Anything else, including null, returns the space unchanged.
		/// </summary>
		private static IVariableSpace GetScopedVariableSpace(IVariableSpace space, object o)
		{
			DesignerVariableUsage designerVariableUsage = o as DesignerVariableUsage;
			if (designerVariableUsage != null && space.CanResolve(designerVariableUsage))
			{
				return space.Resolve<TableVariable>(designerVariableUsage).ToVariableSubspace(space);
			}
			string text = o as string;
			if (text != null)
			{
				TableVariable tableVariable = FlowTextTemplate.Parse(text).TryGetReturnVariableOrNull(space, EmptyEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>>.Instance) as TableVariable;
				if (tableVariable != null)
				{
					return tableVariable.ToVariableSubspace(space);
				}
			}
			if (o is VariableOrExpression valueOrExpression && valueOrExpression.ResolveToTableVariable(space).TryGetValue(out var value))
			{
				return value.ToVariableSubspace(space);
			}
			return space;
		}

		/// <summary>
		/// The initial call below runs with the original space. The "Columns" handler reassigns the
		/// captured variableSpace, so after a chained space is seen once it stays unwrapped to its
		/// Outer for later callbacks.
		/// </summary>
		private static void UpdateGridVariableSpace(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, IVariableSpace variableSpace, GridInstruction grid, Action<IVariableSpace> variableSpaceAction)
		{
			adapter.RegisterForPropertyChangeNotification("Columns", delegate
			{
				if (variableSpace is ChainedVariableSpace chainedVariableSpace)
				{
					variableSpace = chainedVariableSpace.Outer;
				}
				// The cast throws if the binder returns any other kind of space.
				GridRowVariableSpace gridRowVariableSpace = (GridRowVariableSpace)UserStepPropertyEditorBinder.GetGridRowVariableSpace(grid, variableSpace);
				variableSpaceAction(gridRowVariableSpace);
			});
			GridRowVariableSpace gridRowVariableSpace = (GridRowVariableSpace)UserStepPropertyEditorBinder.GetGridRowVariableSpace(grid, variableSpace);
			variableSpaceAction(gridRowVariableSpace);
		}

		/// <summary>
		/// There are three outcomes. Without SpecialVariableAttribute nothing happens. With
		/// HasDataSetReferenceAttribute and a calendar, the special names plus a table of the
		/// grid's columns are chained in front of the outer space, and rebuilt on "Columns" or
		/// "Target" changes. Without that reference, only the special names are chained.
		/// </summary>
		public static void UpdateCalendarVariableSpace(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, IVariableSpace variableSpace, Calendar calendarItem, Action<IVariableSpace> chainedVariableSpaceAction)
		{
			SpecialVariableAttribute specialScopeAttr = e.PropertyInfo.GetCustomAttributes(inherit: true).FirstOrDefault((object a) => a is SpecialVariableAttribute) as SpecialVariableAttribute;
			HasDataSetReferenceAttribute hasDataSetReference = e.PropertyInfo.GetCustomAttributes(inherit: true).FirstOrDefault((object a) => a is HasDataSetReferenceAttribute) as HasDataSetReferenceAttribute;
			if (specialScopeAttr == null)
			{
				return;
			}
			if (hasDataSetReference != null)
			{
				// When a data-set reference is present but the owner is not a calendar, the action
				// is never called.
				if (calendarItem == null)
				{
					return;
				}
				adapter.RegisterForPropertyChangeNotification("Columns", delegate
				{
					IVariableSpace columnsInnerSpace = GetGridReferenceVariableSpace(calendarItem, hasDataSetReference.VariableName, hasDataSetReference.SourcePropertyName, specialScopeAttr.VariableNames);
					// Unwrapping to Outer keeps the chain one level deep. After three column
					// changes the space is Chained(newest inner, original), not three nested
					// layers. Both handlers share the same captured variableSpace.
					variableSpace = new ChainedVariableSpace(columnsInnerSpace, (!(variableSpace is ChainedVariableSpace columnsChainedSpace)) ? variableSpace : columnsChainedSpace.Outer);
					chainedVariableSpaceAction(variableSpace);
				});
				adapter.RegisterForPropertyChangeNotification("Target", delegate
				{
					IVariableSpace targetInnerSpace = GetGridReferenceVariableSpace(calendarItem, hasDataSetReference.VariableName, hasDataSetReference.SourcePropertyName, specialScopeAttr.VariableNames);
					variableSpace = new ChainedVariableSpace(targetInnerSpace, (!(variableSpace is ChainedVariableSpace targetChainedSpace)) ? variableSpace : targetChainedSpace.Outer);
					chainedVariableSpaceAction(variableSpace);
				});
				IVariableSpace innerVariableSpace = GetGridReferenceVariableSpace(calendarItem, hasDataSetReference.VariableName, hasDataSetReference.SourcePropertyName, specialScopeAttr.VariableNames);
				variableSpace = new ChainedVariableSpace(innerVariableSpace, (!(variableSpace is ChainedVariableSpace chainedVariableSpace)) ? variableSpace : chainedVariableSpace.Outer);
				chainedVariableSpaceAction(variableSpace);
			}
			else
			{
				// Unlike the branch above, this does not reassign variableSpace. It is chained
				// once and never refreshed.
				ChainedVariableSpace specialSpace = new ChainedVariableSpace(new WorkflowVariableCollection(specialScopeAttr.VariableNames), (!(variableSpace is ChainedVariableSpace chainedVariableSpace)) ? variableSpace : chainedVariableSpace.Outer);
				chainedVariableSpaceAction(specialSpace);
			}
		}

		/// <summary>
		/// Each special name becomes a writable SimpleVariable of type Any, and the table variable
		/// is appended last. For example, names "a" and "b" with a table "rows" yield a, b, rows,
		/// where rows has one column per grid column.
		/// </summary>
		private static IVariableSpace GetGridReferenceVariableSpace(GridInstruction grid, string tableVariableName, string propertyName, IEnumerable<string> specialVariableNames)
		{
			IEnumerable<string> gridColumnNames = UserStepPropertyEditorBinder.GetGridColumnNames(grid);
			TableVariable tableVariable = new TableVariable(tableVariableName, gridColumnNames);
			return new WorkflowVariableCollection(specialVariableNames.Select((string n) => new SimpleVariable(n, SimpleType.Any, isReadOnly: false)).Concat<WorkflowVariable>(new WorkflowVariable[1] { tableVariable }));
		}

		public static void CreateLocalizedTemplateStringControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, IVariableSpace variableSpace, IEnumerable<string> languageCodes, string defaultLanguage, IEnvironment<IModule<global::Engine.Scripting2.Typing.Symbol>> modules, TranslationContainer translationContainer)
		{
			// The `as` cast yields null when the property holds another type, and that null is
			// passed to BindTwoWay.
			DesignerLocalizedString designerLocalizedString = e.PropertyInfo.GetValue(e.Owner, null) as DesignerLocalizedString;
			ElbeRix.Controls.Localization.LocalizedStringTextBox2 localizedStringTextBox = new ElbeRix.Controls.Localization.LocalizedStringTextBox2
			{
				BorderStyle = BorderStyle.None
			};
			// BindTwoWay takes the place of the SetValue-and-notify handler that the other
			// factories attach by hand.
			localizedStringTextBox.BindTwoWay(designerLocalizedString, variableSpace, modules);
			localizedStringTextBox.WireEvents(translationContainer);
			e.Control = localizedStringTextBox;
		}
	}

}
