/*
 * Picks a renderer for each instruction by testing its runtime type in a fixed order and returning
 * the first match. The language code and translation container given at construction are passed to
 * the renderer. Many instruction kinds share DefaultRenderer and differ only in icon and size. An
 * instruction with no matching branch gets a DefaultRenderer showing its type name. Since the
 * checks are sequential type tests, a subtype of an earlier-tested type is caught by the earlier
 * branch, so order matters when adding a case.
 */
using System.Windows.Forms;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Framework.Util;
using DataGridInstruction = ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid.GridInstruction;
using RecordField = ElbeRix.Flow.Designer.StepConfiguration.User.RecordField;

namespace ElbeRix.Flow.Designer.Layout.Renderers {
	internal class InstructionRendererFactory {
		private readonly string _languageCode;
		private readonly Translations.TranslationContainer _translationContainer;

		public InstructionRendererFactory(string languageCode, Translations.TranslationContainer translationContainer) {
			_languageCode = languageCode;
			_translationContainer = translationContainer;
		}

		/// <summary>
		/// Never returns null: the final line covers every type not matched above.
		/// </summary>
		public IInstructionRenderer CreateRenderer(InstructionBase instruction) {
			if (instruction is SmallHeader sh) {
				// Headers and static text fall back to fixed words when their text is empty. The
				// boolean selects the larger header font.
				return new TextItemRenderer(sh.Text.GetDefaultText(_languageCode).IfNullOrEmpty("Header"), true, _translationContainer);
			}

			if (instruction is StaticTextInstruction st) {
				return new TextItemRenderer(st.Text.GetDefaultText(_languageCode).IfNullOrEmpty("Static Text"), false, _translationContainer);
			}

			// The label and text are passed raw, and LabelledStaticTextRenderer applies its own
			// fallbacks.
			if (instruction is RecordField rf) {
				return new LabelledStaticTextRenderer(rf.Label.GetDefaultText(_languageCode), rf.Text.GetDefaultText(_languageCode),
													  _translationContainer);
			}

			// Text and numeric input are both drawn as a labelled box from the instruction's
			// prompt.
			if (instruction is TextInputInstruction tii) {
				return new TextBoxRenderer(tii, _languageCode, _translationContainer);
			}

			if (instruction is NumericInput ni) {
				return new TextBoxRenderer(ni, _languageCode, _translationContainer);
			}

			// Date, time and menu instructions get a small row with an icon, with text from the
			// prompt.
			if (instruction is DatePickerInstruction dpi) {
				return new DefaultRenderer(dpi, _languageCode, LayoutEditorResources.calendar, false, _translationContainer);
			}

			if (instruction is TimePickerInstruction tpi) {
				return new DefaultRenderer(tpi, _languageCode, LayoutEditorResources.clock, false, _translationContainer);
			}

			if (instruction is MenuSelection menu) {
				return new DefaultRenderer(menu, _languageCode, LayoutEditorResources.list, false, _translationContainer);
			}

			// Only the prompt text is passed, so this renderer cannot read anything else from the
			// instruction.
			if (instruction is CheckboxInstruction ch) {
				return new CheckBoxRenderer(ch.Prompt.GetDefaultText(_languageCode), _translationContainer);
			}

			if (instruction is ButtonInstruction bi) {
				return new ButtonRenderer(bi, _languageCode, _translationContainer);
			}

			// The calendar shows only its type name in big mode. No translation container is
			// passed because no prompt is read.
			if (instruction is StepConfiguration.User.CalendarView.Calendar) {
				return new DefaultRenderer(InstructionBase.GetInstructionTypeName(typeof(StepConfiguration.User.CalendarView.Calendar)),
										   LayoutEditorResources.calendar, true);
			}

			if (instruction is DataGridInstruction grid) {
				return new GridRenderer(grid, _languageCode, _translationContainer);
			}

			if (instruction is BinaryOptionInstruction boi) {
				return new BinaryOptionInputRenderer(boi, _languageCode, _translationContainer);
			}

			if (instruction is ListPresentationInstruction lpi) {
				return new ListPresentationRenderer(lpi, _languageCode, _translationContainer);
			}

			// Single and multiple list selection look the same here.
			if (instruction is ListSelection lsi) {
				return new DefaultRenderer(lsi, _languageCode, LayoutEditorResources.list, false, _translationContainer);
			}

			if (instruction is MultiListSelection msi) {
				return new DefaultRenderer(msi, _languageCode, LayoutEditorResources.list, false, _translationContainer);
			}

			// Camera, signature and file gallery use big mode so the icon sits above the text.
			if (instruction is CameraInputInstruction cii) {
				return new DefaultRenderer(cii, _languageCode, LayoutEditorResources.photo, true, _translationContainer);
			}

			if (instruction is SignatureInput si) {
				return new DefaultRenderer(si, _languageCode, LayoutEditorResources.pencil, true, _translationContainer);
			}

			// Location, image viewer and app launcher show only their type names, so their
			// renderers watch no properties.
			if (instruction is LocationInput) {
				return new DefaultRenderer(InstructionBase.GetInstructionTypeName(typeof(LocationInput)), LayoutEditorResources.location);
			}

			if (instruction is FileGalleryInstruction fgc) {
				return new DefaultRenderer(fgc, _languageCode, LayoutEditorResources.documents, true, _translationContainer);
			}

			if (instruction is ImageViewerInstruction) {
				return new DefaultRenderer(InstructionBase.GetInstructionTypeName(typeof(ImageViewerInstruction)), LayoutEditorResources.photo, true);
			}

			if (instruction is ExternalAppLauncherInstruction) {
				return new DefaultRenderer(InstructionBase.GetInstructionTypeName(typeof(ExternalAppLauncherInstruction)), LayoutEditorResources.externalapp);
			}

			// Image selection is the only prompt-based DefaultRenderer without an icon.
			if (instruction is ImageSelectionInstruction isel) {
				return new DefaultRenderer(isel, _languageCode, null, false, _translationContainer);
			}

			return new DefaultRenderer(InstructionBase.GetInstructionTypeName(instruction.GetType()));
		}
	}
}
