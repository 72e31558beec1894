/*
 * Converts designer-side user instructions into the engine's interaction item templates that a
 * compiled flow uses at run time. ConvertAndSetLayoutRow is the entry point: it hands the
 * instruction to Convert, whose type switch picks one converter per instruction kind, and then
 * writes the layout row and hide condition onto whatever template comes back. Each converter
 * copies the instruction's settings into a new engine template, turning display text into
 * localized templates, plain strings into templates, and designer reload and inline enums into
 * engine enums through the shared mapping methods. The list-like kinds build their source either
 * from a source reference or from a field id wrapped in braces, and the grid and calendar share
 * one column converter and the write-order logic. The class has no fields, so its methods keep no
 * state between calls and can be called in any order.
 */
using System;
using System.Linq;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.StepConfiguration.User.CalendarView;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.UI;
using ElbeRix.Flow.Engine.Model.UI.Grid;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Framework;
using static ElbeRix.Framework.ProgrammerSanityException;
using static ElbeRix.Framework.Util.Monads;
using User = ElbeRix.Flow.Designer.StepConfiguration.User;
using ReloadMergeStrategy = ElbeRix.Flow.Engine.Model.UI.ReloadMergeStrategy;
using ListSelectionInlineOption = ElbeRix.Flow.Engine.Model.UI.ListSelectionInlineOption;

namespace ElbeRix.Flow.Designer.Compilation
{
    /// <summary>
    /// All members are static. The public ones are ConvertAndSetLayoutRow and the three enum
    /// mappings, which other code in the assembly can also call on their own.
    /// </summary>
    internal static class UserInstructionConverter
    {
        /// <summary>
        /// Every converted item gets its layout row and hide condition here, after conversion, so
        /// the per-type converters never need to set them. A null hide condition becomes an empty
        /// template.
        /// </summary>
        public static InteractionItemTemplate ConvertAndSetLayoutRow(InstructionBase instruction, int layoutRow, TemplateString conditionToHideTemplate)
        {
            // Convert throws for any instruction kind it has no case for, so a failed conversion
            // never reaches the layout assignments below.
            var template = Convert(instruction);

            // These assignments change the template that Convert returned. This only stays local
            // to one item because every converter in this class constructs a new template on each
            // call.
            template.LayoutRow = layoutRow;
            template.ConditionToHideTemplate = conditionToHideTemplate ?? TemplateString.Empty;

            // The result is typed as the common base template, so callers see the layout row and
            // hide condition but not the kind-specific settings.
            return template;
        }

        /// <summary>
        /// Every instruction kind needs its own case; an unknown kind throws at compile time
        /// through MissingMapping rather than being skipped. Derived types must be listed before
        /// their base types, because the first matching case wins.
        /// </summary>
        private static InteractionItemTemplate Convert(InstructionBase instruction)
        {
            // Pattern matching uses the runtime type of the instruction. A null instruction
            // matches no typed case and falls to default, where instruction.GetType() throws a
            // NullReferenceException instead of MissingMapping.
            switch (instruction)
            {
                case ButtonInstruction typed:
                    return ConvertButton(typed);

                case TextInputInstruction typed:
                    return ConvertInputText(typed);

                case StaticTextInstruction typed:
                    return ConvertTextMessage(typed);

                case SmallHeader typed:
                    return ConvertSmallHeader(typed);

                case CheckboxInstruction typed:
                    return ConvertInputBoolean(typed);

                case NumericInput typed:
                    return ConvertNumericInput(typed);

                case DatePickerInstruction typed:
                    return ConvertInputDate(typed);

                case TimePickerInstruction typed:
                    return ConvertInputTime(typed);

                case RecordField typed:
                    return ConvertRecordField(typed);

                case ListSelection typed:
                    return ConvertListSelection(typed);

                case ListPresentationInstruction typed:
                    return ConvertListPresentation(typed);

                case MultiListSelection typed:
                    return ConvertMultiListSelection(typed);

                case MenuSelection typed:
                    return ConvertMenuSelection(typed);

                case LocationInput typed:
                    return ConvertLocationInput(typed);

                case BinaryOptionInstruction typed:
                    return ConvertBinaryOptionInstruction(typed);

                case SignatureInput typed:
                    return ConvertSignatureInput(typed);

                case LinkInstruction typed:
                    return ConvertLink(typed);

                case CameraInputInstruction typed:
                    return ConvertCameraInputInstruction(typed);

                // Both sub-task kinds go through one converter, which tells them apart again by
                // type.
                case OutputSubTaskItem _:
                case VerbSubTaskItem _:
                    // The untyped instruction is passed on because a case label shared by two
                    // types cannot bind a typed variable.
                    return ConvertSubTaskItem(instruction);

                case FileGalleryInstruction typed:
                    return ConvertFileBox(typed);

                case Calendar typed:
                    return ConvertCalendar(typed);

                case User.DataGrid.GridInstruction typed:
                    return ConvertGrid(typed);

                case ImageSelectionInstruction typed:
                    return ConvertImageSelection(typed);

                case ImageViewerInstruction typed:
                    return ConvertImageViewer(typed);

                case ExternalAppLauncherInstruction typed:
                    return ConvertExternalAppLauncher(typed);

                default:
                    // The full runtime type name in the exception tells which instruction kind has
                    // no case.
                    throw MissingMapping(instruction.GetType().FullName);
            }
        }

        private static FileGalleryItemTemplate ConvertFileBox(FileGalleryInstruction instruction)
        {
            // The source precedence and the empty case are handled in GetFileGallerySource.
            var source = GetFileGallerySource(instruction);

            // The group field id is passed as plain template text, with null becoming empty text,
            // and is not wrapped in braces as the list row templates do. For example, GroupFieldId
            // "Date" stays "Date" here, while a list row would get "{Date}".
            return new FileGalleryItemTemplate(
                instruction.Target,
                source,
                instruction.AutoShow,
                new TemplateString(instruction.GroupFieldId ?? ""),
                instruction.Prompt.ToLocalizedTemplateString(),
                ConvertUploadMode(instruction.Mode),
                instruction.IndividualAllowedSuffixes(),
                instruction.ImageSize,
                ToEngineMergeStrategy(instruction.ReloadStrategy));
        }

        /// <summary>
        /// A SourceReference wins over Source. If both are null the gallery gets an empty source,
        /// where the other list kinds would build a braced template around a null Source.
        /// </summary>
        private static TemplateString GetFileGallerySource(FileGalleryInstruction instruction)
        {
            if (instruction.Source == null && instruction.SourceReference == null)
            {
                return TemplateString.Empty;
            }
            else if (instruction.SourceReference == null)
            {
                // A plain Source is a field id, so it is wrapped in braces to make it a template
                // reference. For example, Source "Files" becomes "{Files}".
                return new TemplateString($"{{{instruction.Source}}}");
            }
            else
            {
                // The first branch of the reference wraps a field id in braces; the second is
                // already template text and is parsed as it is.
                return instruction.SourceReference.Match(x => new TemplateString($"{{{x}}}"), TemplateString.Parse);
            }
        }

        private static ImageSelectionItemTemplate ConvertImageSelection(ImageSelectionInstruction instruction)
        {
            // There is no both-null check here, so a null Source with no reference yields the
            // template "{}". The same holds for the list, multi-list, presentation and menu
            // sources.
            var source = instruction.SourceReference != null
                ? instruction.SourceReference.Match(x => new TemplateString($"{{{x}}}"), TemplateString.Parse)
                : new TemplateString($"{{{instruction.Source}}}");

            // ItemText and Prompt are converted to localized templates, while ImageSource,
            // MultiSelect and DefaultSelectionExpression are handed to the engine template as they
            // are.
            return new ImageSelectionItemTemplate(
                instruction.Target,
                source,
                instruction.ItemText.ToLocalizedTemplateString(),
                instruction.ImageSource,
                instruction.MultiSelect,
                instruction.DefaultSelectionExpression,
                instruction.Prompt.ToLocalizedTemplateString(),
                ToEngineMergeStrategy(instruction.ReloadStrategy)
            );
        }

        private static InteractionItemTemplate ConvertImageViewer(ImageViewerInstruction instruction)
        {
            // The image address goes through the same localization conversion as display text, so
            // it is built like any other localized string.
            return new ImageViewerItemTemplate(instruction.URI.ToLocalizedTemplateString());
        }

        private static InteractionItemTemplate ConvertExternalAppLauncher(ExternalAppLauncherInstruction instruction)
        {
            // The title, the four pre and post texts and the three platform URIs are all converted
            // to localized templates. The callback keys, the three flags, the icon string and the
            // variable collection are passed as they are, and only the WorkflowVariableCollection
            // inside the input variable collection is handed over.
            return new ExternalAppLauncherItemTemplate(
                instruction.Target,
                instruction.Title.ToLocalizedTemplateString(),
                instruction.PreLargeText.ToLocalizedTemplateString(),
                instruction.PreSmallText.ToLocalizedTemplateString(),
                instruction.PostLargeText.ToLocalizedTemplateString(),
                instruction.PostSmallText.ToLocalizedTemplateString(),
                instruction.AndroidURI.ToLocalizedTemplateString(),
                instruction.IosURI.ToLocalizedTemplateString(),
                instruction.UwpURI.ToLocalizedTemplateString(),
                instruction.ExternalAppCallbackKeys,
                instruction.AllowMultipleInvokes,
                instruction.AutoRun,
                instruction.AllowEmpty,
                instruction.IconString,
                instruction.ExternalAppInputVariableCollection.WorkflowVariableCollection,
                ToEngineMergeStrategy(instruction.ReloadStrategy));
        }

        /// <summary>
        /// Maps the designer upload mode one-to-one onto the engine enum. Unlike the reload
        /// mappings, which fall back to a default, an unmapped value here throws.
        /// </summary>
        private static FileGalleryUploadMode ConvertUploadMode(FileGalleryInstruction.FileBoxUploadMode mode)
        {
            switch (mode)
            {
                case FileGalleryInstruction.FileBoxUploadMode.None:
                    return FileGalleryUploadMode.None;

                case FileGalleryInstruction.FileBoxUploadMode.Single:
                    return FileGalleryUploadMode.Single;

                case FileGalleryInstruction.FileBoxUploadMode.Multiple:
                    return FileGalleryUploadMode.Multiple;

                default:
                    // This reports the enum type name rather than the value, so the message does
                    // not say which member is unmapped.
                    throw MissingMapping(mode.GetType().FullName);
            }
        }

        /// <summary>
        /// Camera and signature inputs have the same shape: a target, a localized prompt and a
        /// reload strategy, with no default value.
        /// </summary>
        private static CameraInputItemTemplate ConvertCameraInputInstruction(CameraInputInstruction instruction)
        {
            return new CameraInputItemTemplate(
                instruction.Target,
                instruction.Prompt.ToLocalizedTemplateString(),
                ToEngineMergeStrategy(instruction.ReloadStrategy));
        }

        private static SignatureItemTemplate ConvertSignatureInput(SignatureInput instruction)
        {
            return new SignatureItemTemplate(
                instruction.Target,
                instruction.Prompt.ToLocalizedTemplateString(),
                ToEngineMergeStrategy(instruction.ReloadStrategy));
        }

        private static LinkItemTemplate ConvertLink(LinkInstruction instruction)
        {
            // The link type enum is passed as its member name through ToString, so renaming a
            // member changes the text the engine receives.
            return new LinkItemTemplate(instruction.LargeText.ToLocalizedTemplateString(), instruction.SmallText.ToLocalizedTemplateString(), instruction.URI.ToLocalizedTemplateString(), instruction.Type.ToString());
        }

        private static BinaryOptionInputItemTemplate ConvertBinaryOptionInstruction(BinaryOptionInstruction instruction)
        {
            // The two option values and the default value are plain templates that are not
            // localized, and only the two option texts are localized. A stored value therefore has
            // the same text in every language.
            return new BinaryOptionInputItemTemplate(
                instruction.Target,
                new TemplateString(instruction.Option1Value),
                new TemplateString(instruction.Option2Value),
                instruction.RefuseNegativeAnswer,
                new TemplateString(instruction.DefaultValue),
                instruction.Option1Text.ToLocalizedTemplateString(),
                instruction.Option2Text.ToLocalizedTemplateString(),
                ToEngineMergeStrategy(instruction.ReloadMergeStrategy));
        }

        /// <summary>
        /// Unknown designer strategies fall back to DiscardChanges rather than throwing, so an
        /// unmapped value discards the user's edits on reload.
        /// </summary>
        public static ReloadMergeStrategy ToEngineMergeStrategy(User.ReloadMergeStrategy s)
        {
            // Example: KeepMyChanges maps to the engine's KeepMyChanges by name, while an
            // out-of-range cast value such as (User.ReloadMergeStrategy)99 reaches default and
            // becomes DiscardChanges.
            switch (s)
            {
                case User.ReloadMergeStrategy.DiscardChanges:
                    return ReloadMergeStrategy.DiscardChanges;
                case User.ReloadMergeStrategy.KeepMyChanges:
                    return ReloadMergeStrategy.KeepMyChanges;
                case User.ReloadMergeStrategy.KeepTheirChanges:
                    return ReloadMergeStrategy.KeepTheirChanges;
                default:
                    return ReloadMergeStrategy.DiscardChanges;
            }
        }

        /// <summary>
        /// The simpler designer setting has no KeepTheirChanges equivalent: KeepChanges maps to
        /// KeepMyChanges, and anything else discards.
        /// </summary>
        public static ReloadMergeStrategy ToEngineMergeStrategy(ReloadStrategy s)
        {
            // The explicit DiscardChanges case and default give the same result, so only
            // KeepChanges changes the outcome.
            switch (s)
            {
                case ReloadStrategy.KeepChanges:
                    return ReloadMergeStrategy.KeepMyChanges;
                case ReloadStrategy.DiscardChanges:
                    return ReloadMergeStrategy.DiscardChanges;
                default:
                    return ReloadMergeStrategy.DiscardChanges;
            }
        }

        /// <summary>
        /// Any value other than Open or Closed, including values added later, is shown as
        /// HeaderOnly.
        /// </summary>
        public static ListSelectionInlineOption ToEngineInlineOption(User.ListSelectionInlineOption l)
        {
            // Open and Closed map by name. Every other designer member goes through default.
            switch (l)
            {
                case User.ListSelectionInlineOption.Open:
                    return ListSelectionInlineOption.Open;
                case User.ListSelectionInlineOption.Closed:
                    return ListSelectionInlineOption.Closed;
                default:
                    return ListSelectionInlineOption.HeaderOnly;
            }
        }

        /// <summary>
        /// A location input has no designer reload setting, so it always keeps the user's changes;
        /// its second text slot is an empty template.
        /// </summary>
        private static LocationInputItemTemplate ConvertLocationInput(LocationInput instruction)
        {
            // The fixed KeepChanges value goes through the ReloadStrategy overload, which turns it
            // into the engine's KeepMyChanges.
            return new LocationInputItemTemplate(
                instruction.Target,
                instruction.Text.ToLocalizedTemplateString(),
                TemplateString.Empty,
                instruction.FailureText.ToLocalizedTemplateString(),
                instruction.AllowFailure,
                ToEngineMergeStrategy(ReloadStrategy.KeepChanges));
        }

        /// <summary>
        /// The multi-select list always sets the multi-select flag, allows an empty selection, and
        /// has no result transform and no column-restricted search, whatever the designer holds.
        /// </summary>
        private static ListSelectionItemTemplate ConvertMultiListSelection(MultiListSelection instruction)
        {
            // The source follows the same rule as the image selection: a reference wins, and
            // otherwise Source is wrapped in braces even when it is null.
            var source = instruction.SourceReference != null
                ? instruction.SourceReference.Match(x => new TemplateString($"{{{x}}}"), TemplateString.Parse)
                : new TemplateString($"{{{instruction.Source}}}");

            // In the row template, the group field id is wrapped in braces only when it is
            // non-empty, so null or "" gives an empty template; for example "Region" becomes
            // "{Region}". The hyperlink slot is always empty for selection lists. A missing image
            // source becomes an empty template, while a missing item style is passed on as null.
            return new ListSelectionItemTemplate(
                instruction.Target,
                source,
                instruction.AutoShow,
                ToEngineInlineOption(instruction.InlineOption),
                new ListRowTemplate(
                    instruction.LargeText.ToLocalizedTemplateString(),
                    instruction.SmallText.ToLocalizedTemplateString(),
                    instruction.ItemStyle?.ToTemplateString(),
                    string.IsNullOrEmpty(instruction.GroupFieldId) ? TemplateString.Empty : new TemplateString("{" + instruction.GroupFieldId + "}"),
                    LocalizedTemplateString.Empty,
                    instruction.ImageSource?.ToTemplateString() ?? TemplateString.Empty),
                true, // Always true for MultiListSelection (ListSelectionItemTemplate)
                new TemplateString(instruction.DefaultSelectionExpression ?? ""),
                null, // ResultTransformExpression
                instruction.Prompt.ToLocalizedTemplateString(),
                false, // no search in specific columns
                Enumerable.Empty<string>(), // no match columns
                true, // allow list selections controls to be empty if true.
                ToEngineMergeStrategy(instruction.ReloadStrategy)
            );
        }

        private static ListSelectionItemTemplate ConvertListSelection(ListSelection instruction)
        {
            // Same reference-first source rule as the other list kinds, so a null Source with no
            // reference yields "{}".
            var source = instruction.SourceReference != null
                ? instruction.SourceReference.Match(x => new TemplateString($"{{{x}}}"), TemplateString.Parse)
                : new TemplateString($"{{{instruction.Source}}}");

            // The row template is built the same way as in the multi-select list, including the
            // braced group field and the always-empty hyperlink slot.
            var rowTemplate = new ListRowTemplate(
                instruction.LargeText.ToLocalizedTemplateString(),
                instruction.SmallText.ToLocalizedTemplateString(),
                instruction.ItemStyle?.ToTemplateString(),
                string.IsNullOrEmpty(instruction.GroupFieldId) ? TemplateString.Empty : new TemplateString("{" + instruction.GroupFieldId + "}"),
                LocalizedTemplateString.Empty,
                instruction.ImageSource?.ToTemplateString() ?? TemplateString.Empty
            );

            // Unlike the multi-select list, the result transform, column matching and allow-empty
            // setting come from the instruction here. Column-restricted search is on only when
            // MatchStrategy is SearchSpecificColumns, and a null MatchColumns becomes an empty
            // sequence so the engine never receives null. A null default selection becomes empty
            // template text.
            return new ListSelectionItemTemplate(
                instruction.Target,
                source,
                instruction.AutoShow,
                ToEngineInlineOption(instruction.InlineOption),
                rowTemplate,
                false, // Always false for ListSelection
                new TemplateString(instruction.DefaultSelectionExpression ?? ""),
                Return(instruction.ResultTransformationExpression, TemplateString.Parse, null),
                instruction.Prompt.ToLocalizedTemplateString(),
                instruction.MatchStrategy == ListSelectionScanStrategy.SearchSpecificColumns,
                instruction.MatchColumns ?? Enumerable.Empty<string>(),
                instruction.AllowEmpty,
                ToEngineMergeStrategy(instruction.ReloadStrategy)
            );
        }

        private static ListPresentationItemTemplate ConvertListPresentation(ListPresentationInstruction instruction)
        {
            // The source uses the same reference-first rule as the selection lists.
            var source = instruction.SourceReference != null
                ? instruction.SourceReference.Match(x => new TemplateString($"{{{x}}}"), TemplateString.Parse)
                : new TemplateString($"{{{instruction.Source}}}");

            // The presentation is built without a target or reload strategy. It is the only list
            // kind here whose row hyperlink is taken from the instruction, and its source is the
            // last constructor argument instead of following the target.
            return new ListPresentationItemTemplate(
                instruction.Prompt.ToLocalizedTemplateString(),
                new ListRowTemplate(
                    instruction.LargeText.ToLocalizedTemplateString(),
                    instruction.SmallText.ToLocalizedTemplateString(),
                    instruction.ItemStyle?.ToTemplateString(),
                    string.IsNullOrEmpty(instruction.GroupFieldId) ? TemplateString.Empty : new TemplateString("{" + instruction.GroupFieldId + "}"),
                    instruction.HyperlinkTemplate.ToLocalizedTemplateString(),
                    instruction.ImageSource?.ToTemplateString() ?? TemplateString.Empty),
                source);
        }

        private static InteractionItemTemplate ConvertMenuSelection(MenuSelection instruction)
        {
            var source = instruction.SourceReference != null
                ? instruction.SourceReference.Match(x => new TemplateString($"{{{x}}}"), TemplateString.Parse)
                : new TemplateString($"{{{instruction.Source}}}");

            // The empty-option text is localized. KeyFieldId is passed as a plain string, not
            // wrapped in braces like the source, and the default value is a plain template.
            return new MenuSelectionItemTemplate(
                instruction.Target,
                instruction.Prompt.ToLocalizedTemplateString(),
                new TemplateString(instruction.DefaultValue),
                instruction.RowText.ToLocalizedTemplateString(),
                instruction.HasEmptyOption,
                instruction.AllowEmptyOption,
                instruction.EmptyOptionText.ToLocalizedTemplateString(),
                instruction.KeyFieldId,
                source,
                ToEngineMergeStrategy(instruction.ReloadMergeStrategy));
        }

        private static InteractionItemTemplate ConvertInputTime(TimePickerInstruction instruction)
        {
            // Time and date pickers share one shape: target, localized prompt, plain default
            // template, allow-empty flag and reload strategy.
            return new TimePickerItemTemplate(
                instruction.Target,
                instruction.Prompt.ToLocalizedTemplateString(),
                new TemplateString(instruction.DefaultValue),
                instruction.AllowEmpty, ToEngineMergeStrategy(instruction.ReloadMergeStrategy));
        }

        private static DatePickerItemTemplate ConvertInputDate(DatePickerInstruction instruction)
        {
            // DefaultValue is passed to the TemplateString constructor as it is. The list
            // converters, by contrast, turn a null default selection into empty text first.
            return new DatePickerItemTemplate(
                instruction.Target,
                instruction.Prompt.ToLocalizedTemplateString(),
                new TemplateString(instruction.DefaultValue),
                instruction.AllowEmpty, ToEngineMergeStrategy(instruction.ReloadMergeStrategy));
        }

        private static ButtonItemTemplate ConvertButton(ButtonInstruction button)
        {
            // A button has no target. It carries a condition template and the id of its arrow,
            // with an empty id when Arrow or its ArrowId is null.
            return new ButtonItemTemplate(
                    button.Text.ToLocalizedTemplateString(),
                    button.IsDefault,
                    button.IsAlwaysEnabled,
                    new TemplateString(button.Condition),
                    button.Arrow?.ArrowId ?? ""
                );
        }

        private static TextInputItemTemplate ConvertInputText(TextInputInstruction input)
        {
            // Unlike the checkbox, numeric, date and time inputs, the default text here is
            // localized. The settings after the target are passed by position, so swapping two
            // arguments of the same type would still compile but change behaviour.
            return new TextInputItemTemplate(
                input.Target,
                input.AllowEmpty,
                input.Multiline,
                input.ForceUppercase,
                input.EnableSuggestions,
                input.AutoTrim,
                input.PasswordMask,
                input.Prompt.ToLocalizedTemplateString(),
                input.DefaultText.ToLocalizedTemplateString(),
                input.KeyboardType,
                ToEngineMergeStrategy(input.ReloadMergeStrategy));
        }

        /// <summary>
        /// Static text and headers carry only localized text and no target or reload strategy.
        /// </summary>
        private static StaticTextItemTemplate ConvertTextMessage(StaticTextInstruction textMessage)
        {
            return new StaticTextItemTemplate(textMessage.Text.ToLocalizedTemplateString());
        }

        private static HeaderItemTemplate ConvertSmallHeader(SmallHeader header)
        {
            return new HeaderItemTemplate(header.Text.ToLocalizedTemplateString());
        }

        private static CheckBoxItemTemplate ConvertInputBoolean(CheckboxInstruction input)
        {
            // The checkbox default is a plain template, and MustBeChecked is passed on unchanged
            // next to it.
            return new CheckBoxItemTemplate(
                input.Target,
                input.Prompt.ToLocalizedTemplateString(),
                new TemplateString(input.DefaultValue),
                input.MustBeChecked,
                ToEngineMergeStrategy(input.ReloadMergeStrategy));
        }

        private static NumericInputItemTemplate ConvertNumericInput(NumericInput numericInput)
        {
            // The numeric input has the same shape as the date and time pickers, with its default
            // as a plain template.
            return new NumericInputItemTemplate(
                    numericInput.Target,
                    numericInput.Prompt.ToLocalizedTemplateString(),
                    new TemplateString(numericInput.DefaultValue),
                    numericInput.AllowEmpty,
                    ToEngineMergeStrategy(numericInput.ReloadMergeStrategy));
        }

        private static RecordFieldItemTemplate ConvertRecordField(RecordField recordField)
        {
            // A record field has no target or reload strategy; it takes a localized label, a
            // localized text and a font-size flag.
            return new RecordFieldItemTemplate(
                recordField.Label.ToLocalizedTemplateString(),
                recordField.Text.ToLocalizedTemplateString(),
                recordField.UseLargeFont);
        }

        private static GridItemTemplate ConvertGrid(User.DataGrid.GridInstruction grid)
        {
            // Columns with no configuration are left out of the shown columns; they can still
            // reach the output through the plain source-column list built further down.
            var columns = grid.Columns
                .Where(c => c.ConfigurationOrNull != null)
                .Select(c => ConvertColumn(grid, c))
                .ToArray();

            // Row heights outside Small, Medium and Large fall back to Medium rather than
            // throwing, so a new designer value compiles silently as Medium until it is mapped
            // here.
            var rowHeight = grid.RowHeight switch
            {
                User.DataGrid.GridRowHeight.Small => GridRowHeight.Small,
                User.DataGrid.GridRowHeight.Medium => GridRowHeight.Medium,
                User.DataGrid.GridRowHeight.Large => GridRowHeight.Large,
                _ => GridRowHeight.Medium
            };

            // Write order is computed only over the configured columns, found by matching each
            // Identity against the converted array. The output-only list holds the names of
            // columns that have no configuration but do have a source column and IncludeInOutput
            // set. The selection mode becomes three flags: enabled unless None, multi-select for
            // MultiSelection, and a completing single selection for SingleSelectionComplete. For
            // example, MultiSelection gives true, true, false.
            return new GridItemTemplate(
                grid.Target,
                grid.Prompt.ToLocalizedTemplateString(),
                grid.SourceOrNull, // can be null for WorkflowData
                columns,
                User.DataGrid.GridInstruction.GetWriteOrderOrThrow(grid.Columns
                    .Where(c => columns.Any(c2 => c2.Identity == c.Identity))
                    .ToList()),
                grid.CachedKeeperVariableNames,
                grid.Columns
                    .Where(c => c.ConfigurationOrNull == null && c.SourceColumn != null && c.IncludeInOutput)
                    .Select(c => c.OutputName),
                grid.AllowAdd,
                grid.AllowDelete,
                grid.UseChangeTracking,
                grid.SelectionMode != User.DataGrid.RowSelectionMode.None,
                grid.SelectionMode == User.DataGrid.RowSelectionMode.MultiSelection,
                grid.SelectionMode == User.DataGrid.RowSelectionMode.SingleSelectionComplete,
                grid.ItemStyle?.ToTemplateString(),
                rowHeight,
                ToEngineMergeStrategy(grid.ReloadStrategy),
                grid.MergeIdentifierColumn);
        }

        /// <summary>
        /// Callers must pass only columns whose ConfigurationOrNull is non-null, because c.Size is
        /// read before the type switch. Both grid and calendar filter for this before calling.
        /// </summary>
        private static GridColumnTemplate ConvertColumn(User.DataGrid.GridInstruction grid, User.DataGrid.Column column)
        {
            // Size and size mode are read once from the shared configuration base so every column
            // kind gets them the same way.
            var c = column.ConfigurationOrNull;
            var size = c.Size;
            var sizeMode = c.SizeMode;

            // Hidden is inverted into a visible flag for computed, text and numeric columns, so
            // Hidden true gives visible false. Checkbox and value-list columns are built without
            // such a flag.
            switch (c)
            {
                case User.DataGrid.ComputedColumnConfiguration typed:
                    // Computed and value-list columns get their dependencies from GetDependencies
                    // over all of the grid's columns, including unconfigured ones, keyed by this
                    // column's Identity.
                    return new ComputedColumnTemplate(
                        column.Identity,
                        column.OutputName,
                        typed.Title.ToLocalizedTemplateString(),
                        typed.ValueExpression,
                        User.DataGrid.GridInstruction.GetDependencies(grid.Columns, column.Identity),
                        size,
                        !typed.Hidden,
                        sizeMode,
                        typed.CellColor,
                        typed.MatchWhenScanningBarcode);

                case User.DataGrid.TextColumnConfiguration typed:
                    return new TextColumnTemplate(
                        column.Identity,
                        column.OutputName,
                        typed.Title.ToLocalizedTemplateString(),
                        typed.IsEditable,
                        column.SourceColumn, // might be null when VariableCollection
                        typed.DefaultValue,
                        size,
                        !typed.Hidden,
                        typed.EditableForNew,
                        sizeMode,
                        typed.CellColor,
                        typed.MatchWhenScanningBarcode,
                        ToEngineMergeStrategy(typed.ReloadStrategy));

                case User.DataGrid.NumericColumnConfiguration typed:
                    // The numeric column takes the same arguments as the text column plus the
                    // FormatString, which follows the size.
                    return new NumericColumnTemplate(
                        column.Identity,
                        column.OutputName,
                        typed.Title.ToLocalizedTemplateString(),
                        typed.IsEditable,
                        column.SourceColumn, // might be null when VariableCollection
                        typed.DefaultValue,
                        size,
                        typed.FormatString,
                        !typed.Hidden,
                        typed.EditableForNew,
                        sizeMode,
                        typed.CellColor,
                        typed.MatchWhenScanningBarcode,
                        ToEngineMergeStrategy(typed.ReloadStrategy));

                case User.DataGrid.CheckboxColumnConfiguration typed:
                    // The checkbox column is built without a visible flag and without barcode
                    // matching.
                    return new CheckboxColumnTemplate(
                        column.Identity,
                        column.OutputName,
                        typed.Title.ToLocalizedTemplateString(),
                        typed.IsEditable,
                        column.SourceColumn,  // might be null when VariableCollection
                        typed.DefaultValue,
                        size,
                        typed.EditableForNew,
                        sizeMode,
                        typed.CellColor,
                        ToEngineMergeStrategy(typed.ReloadStrategy));

                case User.DataGrid.ValueListColumnConfiguration typed:
                    // An empty or null KeyExpression gives a null key template; any other value is
                    // parsed. This column takes no IsEditable value, while SelectKeyOnly is passed
                    // as it is.
                    return new ValueListColumnTemplate(
                        column.Identity,
                        column.OutputName,
                        typed.Title.ToLocalizedTemplateString(),
                        typed.SourceExpression,
                        typed.RowTextExpression,
                        string.IsNullOrEmpty(typed.KeyExpression) ? null : TemplateString.Parse(typed.KeyExpression),
                        typed.SelectKeyOnly,
                        column.SourceColumn, // might be null when VariableCollection
                        User.DataGrid.GridInstruction.GetDependencies(grid.Columns, column.Identity),
                        size,
                        typed.EditableForNew,
                        sizeMode,
                        typed.CellColor,
                        typed.MatchWhenScanningBarcode,
                        ToEngineMergeStrategy(typed.ReloadStrategy));

                default:
                    // The configuration's concrete type name is reported, so a new configuration
                    // kind fails conversion until a case is added above.
                    throw MissingMapping(c.GetType().FullName);
            }
        }

        /// <summary>
        /// The calendar reuses the grid column conversion and write-order logic, so it has the same
        /// rule that unconfigured columns are kept out of columns and write order and only pass
        /// through as output names.
        /// </summary>
        private static CalendarItemTemplate ConvertCalendar(Calendar calendar)
        {
            // ConvertColumn is declared for a GridInstruction and accepts the calendar in its
            // place, so dependencies are looked up among the calendar's own columns.
            var columns = calendar.Columns
                .Where(c => c.ConfigurationOrNull != null)
                .Select(c => ConvertColumn(calendar, c)).ToArray();
            // The date and expression settings are plain templates. The calendar has no row height
            // and no SingleSelectionComplete flag, so it passes two selection flags where the grid
            // passes three, and it also adds its special variable names and blurbs.
            return new CalendarItemTemplate(
                new TemplateString(calendar.UnderliningExpression),
                new TemplateString(calendar.StarringExpression),
                new TemplateString(calendar.StartDate),
                new TemplateString(calendar.EndDate),
                new TemplateString(calendar.BlockedDaysExpression),
                new TemplateString(calendar.SelectedDate),
                new TemplateString(calendar.ReadOnlyDate),
                calendar.LargeText.ToLocalizedTemplateString(),
                calendar.SmallText.ToLocalizedTemplateString(),
                calendar.CachedSpecialVariableNames,
                calendar.Target,
                calendar.Prompt.ToLocalizedTemplateString(),
                calendar.SourceOrNull,
                columns,
                User.DataGrid.GridInstruction.GetWriteOrderOrThrow(calendar.Columns
                    .Where(c => columns.Any(c2 => c2.Identity == c.Identity))
                    .ToList()),
                calendar.CachedKeeperVariableNames,
                calendar.Columns
                    .Where(c => c.ConfigurationOrNull == null && c.SourceColumn != null && c.IncludeInOutput)
                    .Select(c => c.OutputName),
                calendar.Blurbs.ToBlurbTemplateList(),
                calendar.AllowAdd,
                calendar.AllowDelete,
                calendar.UseChangeTracking,
                calendar.SelectionMode != User.DataGrid.RowSelectionMode.None,
                calendar.SelectionMode == User.DataGrid.RowSelectionMode.MultiSelection,
                calendar.ItemStyle?.ToTemplateString(),
                ToEngineMergeStrategy(calendar.ReloadStrategy),
                calendar.MergeIdentifierColumn);
        }

        /// <summary>
        /// Only the two sub-task kinds reach this method, so anything that is not an
        /// OutputSubTaskItem is cast to VerbSubTaskItem; any other type would throw an
        /// InvalidCastException.
        /// </summary>
        private static SubTaskListItemTemplate ConvertSubTaskItem(InstructionBase instruction)
        {
            switch (instruction)
            {
                case OutputSubTaskItem typed:
                    // Each instruction holds one template, wrapped here as a one-item list.
                    return new SubTaskListItemTemplate(new SubTaskTemplate[] { typed.Template });

                default:
                    var cast = (VerbSubTaskItem)instruction;
                    // This branch builds a VerbSubTaskTemplate array, while the output branch
                    // builds a SubTaskTemplate array; both are wrapped in the same list template
                    // type.
                    return new SubTaskListItemTemplate(new VerbSubTaskTemplate[] { cast.Template });
            }
        }
    }
}
