/*
 * Gives the script editor a fixed set of 16 by 16 images, each built once when the class is first
 * used and then shared by every caller.
 */
using System.Drawing;

namespace ElbeRix.Flow.Icons
{
    /// <summary>
    /// The script editor's 16-pixel icons. The artwork is not shipped: each is a blank placeholder.
    /// </summary>
    public static class ScriptEditorIcons
    {
        /// <summary>
        /// Each call makes a new 32-bit ARGB bitmap whose pixels start at zero, so it is fully
        /// transparent.
        /// </summary>
        private static Image Blank() => new Bitmap(16, 16);

        /// <summary>
        /// These are shared instances, so disposing one breaks it for every other user.
        /// </summary>
        public static Image Check { get; } = Blank();
        public static Image FlowScriptIcon { get; } = Blank();
        public static Image FunctionIcon { get; } = Blank();
        public static Image KeywordIcon { get; } = Blank();
        public static Image MemberIcon { get; } = Blank();
        public static Image ModuleIcon { get; } = Blank();
        public static Image RecordIcon { get; } = Blank();
        public static Image SequenceIcon { get; } = Blank();
        public static Image TableIcon { get; } = Blank();
        public static Image TypeIcon { get; } = Blank();
        public static Image UntypedIcon { get; } = Blank();
        public static Image VariableIcon { get; } = Blank();
    }
}
