/*
 * Holds an icon name and a background color index.
 */
namespace ElbeRix.Flow.Designer.Model
{
    public  class PinnedConfigModel
    {
        public string IconStringName { get; set; }
        public int BackgroundColorIndex { get; set; }

    }

}
