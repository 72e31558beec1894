/*
 * A 42-by-42 user icon with a separate hover image, whose UserInstructionCollection in Tag
 * supplies its pinning, icon name, background colour index, tooltip and search. It accepts any
 * incoming arrow and any outgoing arrow except a data arrow, and it allows several outgoing
 * sequence arrows only while it is not pinned. Its tooltip lists the targets of its input
 * instructions as variables.
 */
using ElbeRix.Flow.Designer.Canvas;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.Tooltips;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework;
using ElbeRix.Framework.Search;
using System;
using System.Drawing;
using System.Linq;

namespace ElbeRix.Flow.Designer.CanvasItems
{
	public sealed class UserTaskItem : ImageItem
	{
		public UserTaskItem()
		{
			this.Image = new MultiScaleImage("user", 32);
			this.HoverImage = new MultiScaleImage("user-blink", 32);
			this.Size = new SizeF(42.0f, 42.0f);
		}

        public UserInstructionCollection Configuration
        {
            get { return this.Tag as UserInstructionCollection; }
            set { Tag = value; }
        }

        /// <summary>
        /// An item without a configuration counts as unpinned.
        /// </summary>
        public bool IsPinned => Configuration?.IsPinned ?? false;

		/// <summary>
		/// The name of the icon string for this item 
		/// </summary>
		public string IconStringName
		{
			get
			{
                // Without a configuration the icon name is an empty string rather than null.
                if (Configuration == null)
                {
                    return string.Empty;
                }
                return Configuration.IconStringName;
			}
		}

		/// <summary>
		///  The index of the currently selected background color.
		/// </summary>
		public int BackgroundColorIndex
		{
			// Returns -1 when there is no configuration.
			get { return Configuration?.BackgroundColorIndex ?? -1; }
		}

        public override bool AcceptsIncomingConnections(Type arrowType)
        {
            return true;
        }

        public override bool AcceptsOutgoingConnections(Type arrowType)
		{
			return arrowType != typeof(DataArrow);
		}

		public override bool AcceptsMultipleOutgoingConnections(Type arrowType)
		{
            // Pinning limits the item to one outgoing sequence arrow, and other arrow types never
            // fan out from here.
            return arrowType == typeof(SequenceArrow) && !IsPinned;
		}

        /// <summary>
        /// A tooltip is wanted whenever Tag is set, even if Tag is not a UserInstructionCollection,
        /// in which case CreateTooltipRenderer returns null.
        /// </summary>
        public override bool WantsToShowTooltip => Tag != null;

		public override ICanvasTooltipRenderer CreateTooltipRenderer()
		{
			// Any exception thrown inside the try block is swallowed and the method returns null,
			// as it also does when there is no configuration.
			try
			{
				if (Configuration is { } userInput)
				{
					// Each input instruction becomes a variable named after its target and typed
					// by TargetType: simple variables are always text, and record and table
					// variables get no field names. For example, target Order with type Table
					// becomes a TableVariable named Order with no columns.
					return new VariableListTooltipRenderer(userInput.Instructions.OfType<InputInstructionBase>().Select<InputInstructionBase, WorkflowVariable>(i =>
						{
							switch (i.TargetType)
							{
								case WorkflowVariable.VariableType.Simple:
									return new SimpleVariable(i.Target, SimpleType.Text);
								case WorkflowVariable.VariableType.Record:
									return new RecordVariable(i.Target, Enumerable.Empty<string>());
								case WorkflowVariable.VariableType.Table:
									return new TableVariable(i.Target, Enumerable.Empty<string>());
								// Any other target type is shown as a simple text variable.
								default:
									return new SimpleVariable(i.Target, SimpleType.Text);
							}
						}));
				}
			}
			catch { }
			return null;
		}

		public override void RenderAsMiniature(Graphics g, float scale)
		{
			// The miniature is a filled green circle, scaled the same way as the item's bounds.
			g.FillEllipse(Brushes.Green, X * scale, Y * scale, Width * scale, Height * scale);
		}

		public override bool SearchForText(SearchCondition searchTerm, out SearchMatch matchingText)
		{
			// The configuration handles the search when set; otherwise the base item search does.
			if (Configuration != null) return Configuration.SearchForText(searchTerm, out matchingText);
			return base.SearchForText(searchTerm, out matchingText);
		}
	}
}
