/*
 * Rewrites a collection of user instructions in place, replacing legacy instruction kinds with
 * their current equivalents. UpgradeOldItems walks the instruction array by index and dispatches
 * on each element's runtime type to one converter per kind. Most converters build a fresh instance
 * that copies the settings and moves the raw Source variable name into a SourceReference. The two
 * grid converters also turn old column definitions into Column objects, using the variable space
 * to decide which columns bind to fields of the source table. The verb subtask converter instead
 * patches the existing object and returns it.
 */
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.UI;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Framework.Localization;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRix.Flow.Designer.Upgrading
{
	static class WorkflowUpgrader
	{
		/// <summary>
		/// Writes replacements straight into instructions.Instructions, so the caller's array
		/// itself changes. Returns true if any element matched a legacy pattern. Every
		/// VerbSubTaskItem counts as a match, even when its converter changes nothing.
		/// </summary>
		public static bool UpgradeOldItems(UserInstructionCollection instructions, IVariableSpace variableSpace, Language[] languages)
		{
			bool hadOld = false;

			for (int i = 0; i < instructions.Instructions.Length; ++i)
			{
				var cur = instructions.Instructions[i];
				// The checks run in order and the first match wins, so each element is converted
				// at most once per call.
				if (cur is Grid grid)
				{
					instructions.Instructions[i] = ConvertOldGrid(grid, variableSpace);
					hadOld = true;
				}
				else if (cur is TablePresentation tablePresentation)
				{
					instructions.Instructions[i] = ConvertTablePresentation(tablePresentation, variableSpace);
					hadOld = true;
				}
				else if (cur is FileInput fileInput)
				{
					instructions.Instructions[i] = ConvertFileInput(fileInput, variableSpace);
					hadOld = true;
				}
				else if (cur is VerbSubTaskItem vsti)
				{
					// The whole collection is passed so that target names of the other inputs,
					// including elements already replaced earlier in this loop, are seen when a
					// new target is chosen.
					instructions.Instructions[i] = ConvertVerbSubtask(vsti, variableSpace, languages, instructions);
					hadOld = true;
				}
				else if (cur is ListSelection ls && ls.Source != null && ls.SourceReference == null)
				{
					instructions.Instructions[i] = ConvertOldListSelection(ls);
					hadOld = true;
				}
				else if (cur is MultiListSelection mls && mls.Source != null && mls.SourceReference == null)
				{
					instructions.Instructions[i] = ConvertOldMultiLIstSelection(mls);
					hadOld = true;
				}
				else if (cur is ListPresentationInstruction lp && lp.Source != null && lp.SourceReference == null)
				{
					instructions.Instructions[i] = ConvertOldListPresentation(lp);
					hadOld = true;
				}
				else if (cur is MenuSelection menu && menu.Source != null && menu.SourceReference == null)
				{
					instructions.Instructions[i] = ConvertOldMenuSelection(menu);
					hadOld = true;
				}
				else if (cur is ImageSelectionInstruction imageSelect && imageSelect.Source != null && imageSelect.SourceReference == null)
				{
					instructions.Instructions[i] = ConvertOldImageSelection(imageSelect);
					hadOld = true;
				}
				else if (cur is FileGalleryInstruction fileGallery && fileGallery.Source != null && fileGallery.SourceReference == null)
				{
					instructions.Instructions[i] = ConvertOldFileGallery(fileGallery);
					hadOld = true;
				}
			}

			return hadOld;
		}

		/// <summary>
		/// The copied Source becomes a plain variable reference (IsExpression false) and Source is
		/// cleared. AllowAddFiles is derived from the mode: Multiple gives true, Single gives
		/// false.
		/// </summary>
		private static InstructionBase ConvertOldFileGallery(FileGalleryInstruction fileGallery)
		{
			return new FileGalleryInstruction
			{
				ConditionToHideTemplate = fileGallery.ConditionToHideTemplate,
				Target = fileGallery.Target,
				Prompt = fileGallery.Prompt,
				Source = null,
				SourceReference = new VariableOrExpression { IsExpression = false, Variable = fileGallery.Source },
				GroupFieldId = fileGallery.GroupFieldId,
				AutoShow = fileGallery.AutoShow,
				AllowAddFiles = fileGallery.Mode == FileGalleryInstruction.FileBoxUploadMode.Multiple,
				Mode = fileGallery.Mode,
				AllowedUploadFileSuffixes = fileGallery.AllowedUploadFileSuffixes,
				ImageSize = fileGallery.ImageSize, ReloadStrategy = fileGallery.ReloadStrategy
			};
		}

		private static InstructionBase ConvertOldImageSelection(ImageSelectionInstruction imageSelect)
		{
			return new ImageSelectionInstruction
			{
				ConditionToHideTemplate = imageSelect.ConditionToHideTemplate,
				Target = imageSelect.Target,
				Source = null,
				SourceReference = new VariableOrExpression { IsExpression = false, Variable = imageSelect.Source },
				DefaultSelectionExpression = imageSelect.DefaultSelectionExpression,
				Prompt = imageSelect.Prompt,
				ItemText = imageSelect.ItemText,
				ImageSource = imageSelect.ImageSource,
				MultiSelect = imageSelect.MultiSelect, ReloadStrategy = imageSelect.ReloadStrategy
			};
		}

		private static InstructionBase ConvertOldMenuSelection(MenuSelection menu)
		{
			return new MenuSelection
			{
				ConditionToHideTemplate = menu.ConditionToHideTemplate,
				Target = menu.Target,
				Prompt = menu.Prompt,
				DataSetId = menu.DataSetId,
				Source = null,
				SourceReference = new VariableOrExpression { IsExpression = false, Variable = menu.Source },
				DefaultValue = menu.DefaultValue,
				RowText = menu.RowText,
				KeyFieldId = menu.KeyFieldId,
				HasEmptyOption = menu.HasEmptyOption,
				EmptyOptionText = menu.EmptyOptionText,
				AllowEmptyOption = menu.AllowEmptyOption, ReloadMergeStrategy = menu.ReloadMergeStrategy
			};
		}

		private static InstructionBase ConvertOldListPresentation(ListPresentationInstruction listPres)
		{
			return new ListPresentationInstruction
			{
				ConditionToHideTemplate = listPres.ConditionToHideTemplate,
				Prompt = listPres.Prompt,
				LargeText = listPres.LargeText,
				SmallText = listPres.SmallText,
				HyperlinkTemplate = listPres.HyperlinkTemplate,
				ItemStyle = listPres.ItemStyle,
				GroupFieldId = listPres.GroupFieldId,
				Source = null,
				SourceReference = new VariableOrExpression { IsExpression = false, Variable = listPres.Source }
			};
		}

		private static InstructionBase ConvertOldMultiLIstSelection(MultiListSelection multiSelect)
		{
			return new MultiListSelection
			{
				ConditionToHideTemplate = multiSelect.ConditionToHideTemplate,
				Target = multiSelect.Target,
				Source = null,
				SourceReference = new VariableOrExpression { IsExpression = false, Variable = multiSelect.Source },
				DefaultSelectionExpression = multiSelect.DefaultSelectionExpression,
				Prompt = multiSelect.Prompt,
				LargeText = multiSelect.LargeText,
				SmallText = multiSelect.SmallText,
				GroupFieldId = multiSelect.GroupFieldId,
				AutoShow = multiSelect.AutoShow,
				InlineOption = multiSelect.InlineOption,
				ItemStyle = multiSelect.ItemStyle, ReloadStrategy = multiSelect.ReloadStrategy
			};
		}

		/// <summary>
		/// Same Source-to-SourceReference move as the other selection converters; every other
		/// listed setting is copied unchanged.
		/// </summary>
		private static ListSelection ConvertOldListSelection(ListSelection listSelection)
		{
			return new ListSelection
			{
				ConditionToHideTemplate = listSelection.ConditionToHideTemplate,
				Target = listSelection.Target,
				ResultTransformationExpression = listSelection.ResultTransformationExpression,
				Source = null,
				SourceReference = new VariableOrExpression { IsExpression = false, Variable = listSelection.Source },
				DefaultSelectionExpression = listSelection.DefaultSelectionExpression,
				Prompt = listSelection.Prompt,
				LargeText = listSelection.LargeText,
				SmallText = listSelection.SmallText,
				ItemStyle = listSelection.ItemStyle,
				GroupFieldId = listSelection.GroupFieldId,
				AutoShow = listSelection.AutoShow,
				InlineOption = listSelection.InlineOption,
				MatchStrategy = listSelection.MatchStrategy,
				MatchColumns = listSelection.MatchColumns,
				AllowEmpty = listSelection.AllowEmpty, ReloadStrategy = listSelection.ReloadStrategy
			};
		}

		/// <summary>
		/// sourceSpace stays null unless Source is set and resolves to a table. In that case no
		/// text or checkbox column gets a SourceColumn. Definitions of unrecognised kinds come back
		/// as null and are dropped by the Where.
		/// </summary>
		private static GridInstruction ConvertOldGrid(Grid grid, IVariableSpace space)
		{
			IVariableSpace sourceSpace = null;
			if (grid.Source != null && space.CanResolve(grid.Source, true))
				sourceSpace = space.Resolve<TableVariable>(grid.Source).ToVariableSubspace();

			return new GridInstruction
			{
				AllowAdd = grid.AllowAdd,
				AllowDelete = grid.AllowDelete,
				Prompt = grid.Prompt,
				Target = grid.Target,
				SourceOrNull = grid.Source,
				UseChangeTracking = grid.UseChangeTracking,
				Columns = grid.ColumnDefinitions.Select(c => ConvertOldColumnOrNull(c, sourceSpace)).Where(c => c != null).ToList()
			};
		}

		/// <summary>
		/// Handles four definition kinds. Text and checkbox columns bind to the source column of
		/// the same name only when that name exists in the table space; value-list and computed
		/// columns never bind. Any other kind yields null. Each result gets a fresh Guid identity.
		/// </summary>
		private static ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid.Column ConvertOldColumnOrNull(ColumnListInstructionBase.GridColumnDefinition old, IVariableSpace sourceTableSpaceOrNull)
		{
			if (old is ColumnListInstructionBase.TextGridColumnDefinition text)
			{
				// Example: if the source table holds a simple variable "Amount", a text column
				// named "Amount" gets SourceColumn Simple("Amount"), while a column "Note" gets
				// null but is still included in output under its name.
				bool containsOrigColumn = sourceTableSpaceOrNull != null ? sourceTableSpaceOrNull.ContainsSimpleVariable(text.Name) : false;
				ColumnConfiguration columnConfig = null;
				// Only the Number value type becomes a numeric column and carries FormatString;
				// every other value type becomes a text column, and only that one keeps
				// DefaultValue.
				if (text.ValueType == ColumnListInstructionBase.TextColumnValueType.Number)
				{
					columnConfig = new NumericColumnConfiguration { FormatString = text.FormatString, IsEditable = text.IsEditable, Size = ColumnSize.Medium, Title = text.Title, Hidden = text.Hidden, CellColor = string.Empty };
				}
				else
				{
					columnConfig = new TextColumnConfiguration { IsEditable = text.IsEditable, Size = ColumnSize.Medium, Title = text.Title, Hidden = text.Hidden, DefaultValue = text.DefaultValue, CellColor = string.Empty };
				}



				// Set after the branch because both configuration types share this property.
				columnConfig.SizeMode = ColumnSizeMode.Clip;

				return new Column
				{
					IncludeInOutput = true,
					OutputName = text.Name,
					ConfigurationOrNull = columnConfig,
					SourceColumn = containsOrigColumn ? Engine.Model.Variables.VariableUsage.Simple(text.Name) : null,
					Identity = System.Guid.NewGuid()

				};
			}
			else if (old is ColumnListInstructionBase.CheckboxGridColumnDefinition cb)
			{
				// The checkbox configuration is always editable and small, whatever the old
				// definition held; only Name and Title carry over.
				bool containsOrigColumn = sourceTableSpaceOrNull != null ? sourceTableSpaceOrNull.ContainsSimpleVariable(cb.Name) : false;

				return new Column
				{
					SourceColumn = containsOrigColumn ? Engine.Model.Variables.VariableUsage.Simple(old.Name) : null,
					OutputName = old.Name,
					IncludeInOutput = true,
					Identity = System.Guid.NewGuid(),
					ConfigurationOrNull = new CheckboxColumnConfiguration { Title = cb.Title, Size = ColumnSize.Small, IsEditable = true, SizeMode = ColumnSizeMode.Clip, CellColor = string.Empty }
				};
			}
			else if (old is ColumnListInstructionBase.ValueListGridColumnDefinition vl)
			{
				// The old key/value list template becomes the source expression, and the
				// placeholders "{key}" and "{value}" pick an entry's key and display text; only
				// the key is stored.
				return new Column
				{
					SourceColumn = null,
					OutputName = vl.Name,
					IncludeInOutput = true,
					Identity = System.Guid.NewGuid(),
					ConfigurationOrNull = new ValueListColumnConfiguration
					{
						SourceExpression = vl.KeyValueListTemplate,
						SelectKeyOnly = true,
						KeyExpression = "{key}",
						RowTextExpression = "{value}",
						Size = ColumnSize.Medium,
						Title = vl.Title,
						SizeMode = ColumnSizeMode.Clip,
						CellColor = string.Empty
					}
				};
			}
			else if (old is ColumnListInstructionBase.ComputedGridColumnDefinition comp)
			{
				// The old value template becomes the computed expression; the column has no source
				// binding but is still included in output.
				return new Column
				{
					OutputName = comp.Name,
					Identity = System.Guid.NewGuid(),
					SourceColumn = null,
					IncludeInOutput = true,
					ConfigurationOrNull = new ComputedColumnConfiguration
					{
						Size = ColumnSize.Medium,
						Title = comp.Title,
						Hidden = comp.Hidden,
						ValueExpression = comp.ValueTemplate,
						SizeMode = ColumnSizeMode.Clip,
						CellColor = string.Empty
					}
				};
			}

			return null;
		}

		private static VerbSubTaskItem ConvertVerbSubtask(VerbSubTaskItem input, IVariableSpace variableSpace, Language[] languages, UserInstructionCollection instructionCollection)
		{
			// Guarantees at least one pill, built from the given languages, when the list is null
			// or empty.
			if (input.Pills == null || !input.Pills.Any())
			{
				input.Pills = new List<DesignerLocalizedString>(new[] { new DesignerLocalizedString(languages) });
			}

			// An empty target or the literal "DefaultTargetName" is replaced; any other target is
			// kept as is.
			if (string.IsNullOrEmpty(input.Target) || input.Target == "DefaultTargetName")
			{
				//
				// Gammal subtask configuration kan ha default target name kvar från data, rensa ut det.
				//
				var outputCandidateName = ElbeRix.Framework.Util.EnumerableExtensions.UniqueName(
					variableSpace.Select(v => v.Name).Concat(instructionCollection.Instructions.OfType<InputInstructionBase>().Select(i => i.Target)),
					"value",
					v => v,
					false);

				// The new name comes from EnumerableExtensions.UniqueName, which is given the base
				// "value" plus the names of all variables and the targets of every input
				// instruction in the collection.
				input.Target = outputCandidateName;
			}

			return input;
		}

		/// <summary>
		/// MultipleFiles true maps to Multiple mode, otherwise Single. Accepted types become the
		/// allowed suffixes, and ImageSize is the enum default. No SourceReference is set.
		/// </summary>
		private static FileGalleryInstruction ConvertFileInput(FileInput input, IVariableSpace variableSpace)
		{
			return new FileGalleryInstruction
			{
				Mode = input.MultipleFiles ? FileGalleryInstruction.FileBoxUploadMode.Multiple : FileGalleryInstruction.FileBoxUploadMode.Single,
				Prompt = input.Prompt,
				AllowedUploadFileSuffixes = input.AcceptedTypes,
				Target = input.Target,
				ImageSize = default(ImageSizeMode)
			};
		}

		/// <summary>
		/// Each column whose value template is a single expression naming one variable becomes a
		/// read-only column bound to that variable. Any other value becomes a computed column named
		/// "C" plus its position, so a non-variable column at index 2 gets OutputName "C2". No
		/// column is included in output.
		/// </summary>
		private static GridInstruction ConvertTablePresentation(TablePresentation item, IVariableSpace variableSpace)
		{
			var columns = item.Columns.Select((c, i) => {
				Engine.Text.TemplateString ts = TemplateString.Parse(c.Value);
				// The size is carried across by enum member name. Enum.Parse throws
				// ArgumentException if the old size name has no ColumnSize member of the same
				// name.
				ColumnSize cs = (ColumnSize)Enum.Parse(typeof(ColumnSize), c.Size.ToString());
				if (ts.IsSingleExpression && ts.GetSingleExpression().IsSingleVariable)
				{
					ColumnConfiguration columnConfig = null;
					// The expression code, i.e. the variable name, serves both as output name and
					// as source column.
					string sourceColumn = ts.GetSingleExpression().Code;
					// Only Numeric sorting yields a numeric column; all other sorting types give a
					// text column.
					if (c.SortingType == TablePresentation.ColumnSortingType.Numeric)
					{
						columnConfig = new NumericColumnConfiguration { IsEditable = false, Size = cs, Title = c.Name };
					}
					else
					{
						columnConfig = new TextColumnConfiguration { IsEditable = false, Size = cs, Title = c.Name };
					}
					return new Column
					{
						ConfigurationOrNull = columnConfig,
						IncludeInOutput = false,
						OutputName = sourceColumn,
						SourceColumn = Engine.Model.Variables.VariableUsage.Simple(sourceColumn)
					};

				}

				return new Column
				{
					ConfigurationOrNull = new ComputedColumnConfiguration()
					{
						Size = cs,
						Title = c.Name,
						ValueExpression = c.Value
					},
					IncludeInOutput = false,
					OutputName = $"C{i}"
				};
			});

			// columns is a lazy Select, so parsing and any Enum.Parse failure happen at ToList
			// here. The resulting grid allows no adding, no deleting and no change tracking.
			return new GridInstruction
			{
				Columns = columns.ToList(),
				AllowAdd = false,
				AllowDelete = false,
				Prompt = item.Prompt,
				SourceOrNull = item.Source,
				Target = "dummy",
				UseChangeTracking = false
			};
		}
	}
}
