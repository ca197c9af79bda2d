/*
 * Holds an ordered set of filters; disposing the list disposes each filter, then empties it.
 */
using System;
using System.Collections.Generic;

namespace RenderHeads.GPUImage
{
    public class FilterList : List<IImageFilter>, IDisposable
    {
        public void Dispose()
        {
            foreach (ImageFilter filter in this)
            {
                filter.Dispose();
            }
            Clear();
        }
    }
}
