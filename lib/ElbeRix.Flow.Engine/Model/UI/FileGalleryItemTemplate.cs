/*
 * Builds a runtime file-gallery item from a compiled file-gallery definition. The constructor
 * turns a null prompt into an empty one and a null suffix list into an empty list. CreateItem
 * resolves the prompt in the session language and the source template against the current
 * variables. It then copies AutoShow and UploadMode and fills the item's suffix collection from
 * AllowedSuffixes.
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
    /// The files of Source shown in a user step; with an upload mode the user adds files, which go to the variable Target.
    /// </summary>
    public class FileGalleryItemTemplate : InteractionItemTemplate
    {
        public FileGalleryItemTemplate(string target, TemplateString source, bool autoShow, TemplateString groupField, LocalizedTemplateString prompt, FileGalleryUploadMode uploadMode, IEnumerable<string> allowedSuffixes, Enum imageSize, ReloadMergeStrategy reloadMergeStrategy)
        {
            Target = target;
            Source = source;
            AutoShow = autoShow;
            GroupField = groupField;
            Prompt = prompt ?? LocalizedTemplateString.Empty;
            UploadMode = uploadMode;
            AllowedSuffixes = (allowedSuffixes ?? Enumerable.Empty<string>()).ToList();
            ImageSize = imageSize;
            ReloadMergeStrategy = reloadMergeStrategy;
        }

        public string Target { get; }
        public TemplateString Source { get; }
        public bool AutoShow { get; }
        public TemplateString GroupField { get; }
        public LocalizedTemplateString Prompt { get; }
        public FileGalleryUploadMode UploadMode { get; }
        public IReadOnlyList<string> AllowedSuffixes { get; }
        public Enum ImageSize { get; }
        public ReloadMergeStrategy ReloadMergeStrategy { get; }

        public override string TargetVariableName => Target;

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            var language = runtimeContext?.SessionContext?.LanguageCode;
            // Source stays null when no source template is set. ResolveToString gets false as its
            // second argument, as in the other item templates here.
            var item = new FileGalleryItem
            {
                Prompt = Prompt.Resolve(language, trinkets),
                Source = Source?.ResolveToString(trinkets, false),
                AutoShow = AutoShow,
                UploadMode = UploadMode
            };
            // The suffixes are added one by one into the collection the item already holds rather
            // than assigned to it. This relies on FileGalleryItem creating that collection itself.
            // With no suffixes, the collection stays as the item made it.
            foreach (var suffix in AllowedSuffixes)
                item.AllowedSuffixes.Add(suffix);
            return item;
        }
    }
}
