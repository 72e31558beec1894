using System.Text;

namespace ElbeRix.Resource.Properties
{
    /// <summary>
    /// Shared SVG images of the product, as the SVG document's bytes. The artwork is not shipped:
    /// each is a blank 16-pixel placeholder.
    /// </summary>
    public static class NcSvgResource
    {
        private static byte[] Blank() => Encoding.UTF8.GetBytes("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"16\" height=\"16\" viewBox=\"0 0 16 16\"></svg>");

        public static byte[] portal_tabs => Blank();
    }
}
