/*
 * Holds a file name and an Image for an image source. The two are set independently, and neither
 * setter loads or updates the other.
 */
using System;
using System.Drawing;

namespace RenderHeads.GPUImage
{
    public class SourceFilterImage : ISourceFilter
    {
        private String m_filename;
        private Image m_image;

        public string FileName
        {
            get { return m_filename; }
            set { m_filename = value; }
        }

        public Image Image
        {
            get { return m_image; }
            set { m_image = value; }
        }
    }
}
