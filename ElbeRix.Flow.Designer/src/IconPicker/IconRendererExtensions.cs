using System;

namespace ElbeRix.Flow.Designer.IconPicker
{
    public static partial class IconRendererExtensions
    {
        /// <summary>
        /// A renderer for TNewInput that maps its input with selector and hands it to renderer.
        /// </summary>
        public static IIconRenderer<TNewInput> ContraSelect<TInput, TNewInput>(this IIconRenderer<TInput> renderer, Func<TNewInput, TInput> selector)
            => new SelectingIconRenderer<TInput, TNewInput>(renderer, selector);

        private class SelectingIconRenderer<TInput, TNewInput> : IIconRenderer<TNewInput>
        {
            private readonly IIconRenderer<TInput> _renderer;
            private readonly Func<TNewInput, TInput> _selector;

            public SelectingIconRenderer(IIconRenderer<TInput> renderer, Func<TNewInput, TInput> selector)
            {
                _renderer = renderer;
                _selector = selector;
            }

            public ImageProvider GetImageProvider(TNewInput data) => _renderer.GetImageProvider(_selector(data));
        }
    }
}
