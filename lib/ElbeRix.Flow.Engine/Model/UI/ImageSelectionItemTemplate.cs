/*
 * Holds the settings of a picture choice in a user step. These are the source of pictures, the
 * text and image of each entry, single or multiple choice, the default selection and the prompt.
 * The constructor turns a null prompt or entry text into LocalizedTemplateString.Empty. CreateItem
 * resolves the prompt in the session language and builds a new ImageSelectionItem whose template
 * carries the MultiSelect flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Engine.Model.UI
{
    /// <summary>
    /// A choice among the pictures of Source in a user step; the choice goes to the variable Target.
    /// </summary>
    public class ImageSelectionItemTemplate : InteractionItemTemplate
    {
        /// <summary>
        /// Target, source, image source and default selection expression are stored as given and
        /// may be null.
        /// </summary>
        public ImageSelectionItemTemplate(string target, TemplateString source, LocalizedTemplateString itemText, string imageSource, bool multiSelect, string defaultSelectionExpression, LocalizedTemplateString prompt, ReloadMergeStrategy reloadMergeStrategy)
        {
            Target = target;
            Source = source;
            ItemText = itemText ?? LocalizedTemplateString.Empty;
            ImageSource = imageSource;
            MultiSelect = multiSelect;
            DefaultSelectionExpression = defaultSelectionExpression;
            Prompt = prompt ?? LocalizedTemplateString.Empty;
            ReloadMergeStrategy = reloadMergeStrategy;
        }

        public string Target { get; }
        public TemplateString Source { get; }
        public LocalizedTemplateString ItemText { get; }
        public string ImageSource { get; }
        public bool MultiSelect { get; }
        public string DefaultSelectionExpression { get; }
        public LocalizedTemplateString Prompt { get; }
        public ReloadMergeStrategy ReloadMergeStrategy { get; }

        public override string TargetVariableName => Target;

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext?.SessionContext?.LanguageCode;
            return new ImageSelectionItem
            {
                Prompt = Prompt.Resolve(language, trinkets),
                Template = new ImageSelectionTemplate { MultiSelect = MultiSelect }
            };
        }
    }
}
