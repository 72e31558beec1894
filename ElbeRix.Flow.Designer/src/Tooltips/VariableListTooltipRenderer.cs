/*
 * Tooltip body that lists workflow variables, one 20-pixel row per variable with a type icon and
 * its name, or a single grey placeholder row when none remain. Its size is fixed in the
 * constructor from the filtered list, and DrawContent lays rows out at the same spacing, so both
 * must change together.
 */
using ElbeRix.Controls;
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Icons;
using ElbeRix.Flow.Engine.Model.Variables;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Tooltips
{
	internal class VariableListTooltipRenderer : ICanvasTooltipRenderer
	{
		private const int ROW_HEIGHT = 20;
		private const int MARGIN = 4;
		private const int DIVIDER_MARGIN = 3;
		private const int GLYPH_MARGIN = 0;
		private const int MIN_WIDTH = 100;
		private const string NO_VARIABLES_TEXT = "no output";

		private List<WorkflowVariable> variables;

		Font font;
		Font headerFont;
		int width;
		int height;

		public VariableListTooltipRenderer(IEnumerable<WorkflowVariable> variables)
		{
			InitVariables(variables);
		}



		private void InitVariables(IEnumerable<WorkflowVariable> variables)
		{
			font = new Font("Segoe UI", 9, FontStyle.Bold);
			headerFont = new Font("Segoe UI", 11, FontStyle.Bold);
			this.variables = variables.ToList();
			// Tuple variables are dropped before sizing, so they add neither rows nor width.
			// ToList makes a private copy, so the caller's sequence is left untouched.
			this.variables.RemoveAll(v => v is TupleVariable);

			// Height is both margins plus the rows: three variables give 8 + 60 = 68, and an empty
			// list still reserves one row, giving 28.
			height = 2 * MARGIN;
			if (this.variables.Any())
			{
				height += ROW_HEIGHT * this.variables.Count;
			}
			else
			{
				height += ROW_HEIGHT;
			}

			// Width is the widest icon-and-text measure plus both margins, and it is never below
			// 80.
			width = 80;
			if (this.variables.Any())
			{
				width = Math.Max(this.variables.Select(v => IconAndTextRenderer.Measure(GetVariableIcon(v), v.Name, font)).Max(s => s.Width) + 2 * MARGIN, width);
			}
			else
			{
				width = Math.Max(IconAndTextRenderer.Measure(Properties.Resources.novariable, NO_VARIABLES_TEXT, font).Width + 2 * MARGIN, width);
			}
		}

		static Image GetVariableIcon(WorkflowVariable variable)
		{
			// Types not matched here fall back to the plain variable icon.
			return variable switch
			{
				SimpleVariable _ => ScriptEditorIcons.VariableIcon,
				RecordVariable _ => ScriptEditorIcons.RecordIcon,
				TableVariable _ => ScriptEditorIcons.TableIcon,
				SequenceVariable _ => ScriptEditorIcons.SequenceIcon,
				UntypedVariable _ => ScriptEditorIcons.UntypedIcon,
				_ => ScriptEditorIcons.VariableIcon,
			};
		}



		public Size ContentSize => new Size(width, height);

		public void DrawContent(Graphics g, int x, int y)
		{
			int vertPos = MARGIN;

			if (variables.Any())
			{
				foreach (WorkflowVariable variable in variables)
				{
					Image icon = GetVariableIcon(variable);
					IconAndTextRenderer.Render(x + MARGIN, vertPos + y, icon, variable.Name, font, g, Color.White);
					vertPos += ROW_HEIGHT;
				}
			}
			else
			{
				IconAndTextRenderer.Render(x + MARGIN, vertPos + y, Properties.Resources.novariable, NO_VARIABLES_TEXT, font, g, Color.LightGray);
				vertPos += ROW_HEIGHT;
			}
		}
	}
}
