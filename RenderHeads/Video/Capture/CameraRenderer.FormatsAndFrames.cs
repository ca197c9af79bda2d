using System;
using System.Runtime.InteropServices;

namespace RenderHeads.Video.Capture
{
    public partial class CameraRenderer
    {
        unsafe void BuildCaptureFormatList()
        {
            m_formats = new CameraFormat[m_formatHelper->GetFormatCount()];
            for (int i = 0; i < m_formats.Length; i++)
            {
                m_formats[i] = ConvertFormat(m_formatHelper->GetFormat(i), 0, i);
            }
        }

        /// <summary>
        /// A frame rate of 0 takes the rate from the media type's average frame time, which is in
        /// 100 ns units, so 333333 gives 30 frames a second.
        /// </summary>
        unsafe CameraFormat ConvertFormat(_AMMediaType* mediaType, float frameRate, int formatIndex)
        {
            if (frameRate == 0 && mediaType->avgTimePerFrame > 0)
            {
                frameRate = (float)Math.Round(10000000.0 / mediaType->avgTimePerFrame, 2);
            }

            uint fourCC = mediaType->subtype;
            string format4cc = new string(new char[] { (char)(fourCC & 0xFF), (char)((fourCC >> 8) & 0xFF), (char)((fourCC >> 16) & 0xFF), (char)(fourCC >> 24) });
            return new CameraFormat((uint)mediaType->width, (uint)Math.Abs(mediaType->height), frameRate, format4cc, formatIndex);
        }

        /// <summary>
        /// The latest frame in the device's own format, stride x height bytes. The same array is
        /// reused from call to call.
        /// </summary>
        public unsafe byte[] GetImageNative()
        {
            int size = (int)(m_renderer->GetBufferStride() * m_renderer->GetBufferHeight());
            if (m_buffer == null || m_buffer.Length != size)
            {
                BuildBufferNative();
            }

            if (m_buffer != null)
            {
                Marshal.Copy((IntPtr)m_renderer->GetBuffer(), m_buffer, 0, m_buffer.Length);
            }
            return m_buffer;
        }

        /// <summary>
        /// The latest frame as width x height x 4 bytes, B G R A per pixel as in RGBA32 textures and
        /// Format32bppArgb bitmaps, with the row padding of the native buffer left out.
        /// </summary>
        public unsafe byte[] GetImageRGBA32()
        {
            int width = (int)m_renderer->GetBufferWidth();
            int height = (int)m_renderer->GetBufferHeight();
            int stride = (int)m_renderer->GetBufferStride();
            if (m_buffer32 == null || m_buffer32.Length != width * height * 4)
            {
                BuildBuffer32();
            }

            if (m_buffer32 != null)
            {
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy((IntPtr)(m_renderer->GetBuffer() + (long)y * stride), m_buffer32, y * width * 4, width * 4);
                }
            }
            return m_buffer32;
        }
    }
}
