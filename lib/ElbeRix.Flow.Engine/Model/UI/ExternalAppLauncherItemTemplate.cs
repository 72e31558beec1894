/*
 * Holds the settings of a step item that launches another app. These are the texts shown before
 * and after, one address template per platform, the callback keys, the input variables and the run
 * flags. The constructor replaces each null text or address with LocalizedTemplateString.Empty and
 * a null key list with an empty list, so later code can resolve them without null checks.
 * CreateItem resolves the title and texts in the session language against the current variables,
 * and copies the flags and icon onto a new ExternalAppLauncherItem.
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
    /// A launcher of another app from a user step, by one address per platform; the values the app hands back under CallbackKeys go to the variable Target.
    /// </summary>
    public class ExternalAppLauncherItemTemplate : InteractionItemTemplate
    {
        /// <summary>
        /// Target, icon string and input variables are stored as given and may be null. Every
        /// localized text, including the three address templates, falls back to
        /// LocalizedTemplateString.Empty.
        /// </summary>
        public ExternalAppLauncherItemTemplate(string target, LocalizedTemplateString title, LocalizedTemplateString preLargeText, LocalizedTemplateString preSmallText, LocalizedTemplateString postLargeText, LocalizedTemplateString postSmallText, LocalizedTemplateString androidUri, LocalizedTemplateString iosUri, LocalizedTemplateString uwpUri, IEnumerable<string> callbackKeys, bool allowMultipleInvokes, bool autoRun, bool allowEmpty, string iconString, WorkflowVariableCollection inputVariables, ReloadMergeStrategy reloadMergeStrategy)
        {
            Target = target;
            Title = title ?? LocalizedTemplateString.Empty;
            PreLargeText = preLargeText ?? LocalizedTemplateString.Empty;
            PreSmallText = preSmallText ?? LocalizedTemplateString.Empty;
            PostLargeText = postLargeText ?? LocalizedTemplateString.Empty;
            PostSmallText = postSmallText ?? LocalizedTemplateString.Empty;
            AndroidUri = androidUri ?? LocalizedTemplateString.Empty;
            IosUri = iosUri ?? LocalizedTemplateString.Empty;
            UwpUri = uwpUri ?? LocalizedTemplateString.Empty;
            // The callback keys are copied into a list at construction. A lazily produced sequence
            // is therefore read once, and later changes by the caller are not seen.
            CallbackKeys = (callbackKeys ?? Enumerable.Empty<string>()).ToList();
            AllowMultipleInvokes = allowMultipleInvokes;
            AutoRun = autoRun;
            AllowEmpty = allowEmpty;
            IconString = iconString;
            InputVariables = inputVariables;
            ReloadMergeStrategy = reloadMergeStrategy;
        }

        public string Target { get; }
        public LocalizedTemplateString Title { get; }
        public LocalizedTemplateString PreLargeText { get; }
        public LocalizedTemplateString PreSmallText { get; }
        public LocalizedTemplateString PostLargeText { get; }
        public LocalizedTemplateString PostSmallText { get; }
        public LocalizedTemplateString AndroidUri { get; }
        public LocalizedTemplateString IosUri { get; }
        public LocalizedTemplateString UwpUri { get; }
        public IReadOnlyList<string> CallbackKeys { get; }
        public bool AllowMultipleInvokes { get; }
        public bool AutoRun { get; }
        public bool AllowEmpty { get; }
        public string IconString { get; }
        public WorkflowVariableCollection InputVariables { get; }
        public ReloadMergeStrategy ReloadMergeStrategy { get; }

        public override string TargetVariableName => Target;

        public override object CreateItem(ITrinketSpace trinkets, IExecutionContext runtimeContext)
        {
            // When there is no execution or session context, the language is null and Resolve
            // receives null as its language.
            var language = runtimeContext?.SessionContext?.LanguageCode;
            // Each text is resolved against the variables as they stand when the item is created.
            // AllowMultipleInvokes, AutoRun, AllowEmpty and IconString are copied over unchanged.
            return new ExternalAppLauncherItem
            {
                Title = Title.Resolve(language, trinkets),
                PreLargeText = PreLargeText.Resolve(language, trinkets),
                PreSmallText = PreSmallText.Resolve(language, trinkets),
                PostLargeText = PostLargeText.Resolve(language, trinkets),
                PostSmallText = PostSmallText.Resolve(language, trinkets),
                Uri = UwpUri.Resolve(language, trinkets),
                AllowMultipleInvokes = AllowMultipleInvokes,
                AutoRun = AutoRun,
                AllowEmpty = AllowEmpty,
                IconString = IconString
            };
        }
    }
}
