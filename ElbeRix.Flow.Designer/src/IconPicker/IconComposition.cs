/*
 * Builds a shared IconPreviewRenderer once, in the static constructor, from an SVG renderer fed by
 * the picker's resource manager. Each of its three inputs takes an icon code name, turns it into a
 * resource name for one variation, loads the bytes and renders them.
 */
using System.Text;
using System.Windows.Forms;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer.IconPicker
{
    public static class IconComposition
    {
        /// <summary>
        /// UTF-8 bytes of a blank 64 by 64 SVG, rendered whenever a resource name yields nothing to
        /// load.
        /// </summary>
        public static readonly byte[] EmptySvg = Encoding.UTF8.GetBytes(
            @"<?xml version='1.0' encoding='utf-8'?>
              <svg version='1.1' id='empty' xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' x='0px' y='0px'
	            viewBox='0 0 64 64' style='enable-background:new 0 0 64 64;' xml:space='preserve'>
              </svg>");

        public static IconPreviewRenderer IconPreviewRenderer { get; }

        static IconComposition()
        {
            var resourceManager = IconPickerResources.ResourceManager;
            var resourceManagerAdapter = new ResourceManagerAdapter(resourceManager);
            var resourceLoader = new IconResourceLoader(resourceManagerAdapter);

            // ContraSelect adapts the renderer's input: the result takes a resource name, loads
            // its bytes and falls back to EmptySvg when Load yields no value.
            var svgRenderer = new IconRenderer()
                .ContraSelect(
                    (string r) => resourceLoader
                        .Load(r)
                        .Otherwise(EmptySvg));

            // One renderer per variation, normal, background and small, each mapping the code name
            // through ToResoureName before the lookup.
            IconPreviewRenderer = new IconPreviewRenderer(
                svgRenderer.ContraSelect(
                    (IconCodeName n) => n.ToResoureName(IconResourceVariation.Normal)),
                svgRenderer.ContraSelect(
                    (IconCodeName n) => n.ToResoureName(IconResourceVariation.Background)),
                svgRenderer.ContraSelect(
                    (IconCodeName n) => n.ToResoureName(IconResourceVariation.Small)));
        }
    }
}
