/*
 * Wraps a capture renderer as a pollable frame source that keeps the latest frame in a byte
 * buffer. Each Update asks the renderer whether a frame newer than the remembered counter is ready
 * and, if so, copies the counter and reads the image. The image is read in the native format when
 * the renderer reports one, or as RGBA32 otherwise, and GetFrameFormat reports the same choice.
 * Subclasses set the renderer and shared fields; Dispose releases the renderer and drops the
 * buffer.
 */
using System;

using RenderHeads.Video.Capture;

namespace RenderHeads.GPUImage
{
    class FrameSource : IDisposable
    {
        protected VideoCaptureManager m_captureManager;
        
        protected CameraRenderer m_renderer;
        protected byte[] m_frame;
        protected int m_lastFrameRendered;

        public FrameSource(VideoCaptureManager manager)
        {
            m_captureManager = manager;
            m_lastFrameRendered = 0;
        }

        /// <summary>
        /// Returns true only when a newer frame was read on this call, so callers upload the buffer
        /// only when it changed. With no renderer, including after Dispose, it returns false.
        /// </summary>
        public virtual bool Update()
        {
            bool hasNewFrameData = false;

            if (m_renderer != null)
            {
                if (m_renderer.IsNewFrameReady(m_lastFrameRendered))
                {
                    hasNewFrameData = true;

                    // The renderer's counter is stored, not incremented locally, so skipped frames
                    // don't make later checks fall behind.
                    m_lastFrameRendered = m_renderer.GetLastFrameRendered();

                    if (m_renderer.GetNativeFormat() != CameraRenderer.VideoFormat.Format_Unknown)
                    {
                        m_frame = m_renderer.GetImageNative();
                    }
                    else
                    {
                        m_frame = m_renderer.GetImageRGBA32();
                    }
                }
            }
            return hasNewFrameData;
        }

        public void Dispose()
        {
            if (m_renderer != null)
            {
                m_renderer.Dispose();
                m_renderer = null;
            }

            m_frame = null;
        }

        public CameraRenderer.VideoFormat GetFrameFormat()
        {
            if (m_renderer != null)
            {
                if (m_renderer.GetNativeFormat() != CameraRenderer.VideoFormat.Format_Unknown)
                {
                    return m_renderer.GetNativeFormat();
                }
            }
            // The RGBA32 fallback matches the buffer Update reads when no native format is
            // reported.
            return CameraRenderer.VideoFormat.Format_RGBA32;
        }

        public byte[] GetFrame()
        {
            return m_frame;
        }

        /// <summary>
        /// Unlike GetFrame, this reads directly from the renderer, so it needs a loaded renderer.
        /// </summary>
        public byte[] GetFrameRGBA32()
        {
            return m_renderer.GetImageRGBA32();
        }

        public UInt64 GetFrameTime()
        {
            return m_renderer.GetFrameTime();
        }

        /// <summary>
        /// Zero until a renderer is loaded, and again after Dispose.
        /// </summary>
        public int Width
        {
            get
            {
                if (m_renderer != null)
                {
                    return (int)m_renderer.GetWidth();
                }
                else return 0;
            }
        }

        public int Height
        {
            get
            {
                if (m_renderer != null)
                {
                    return (int)m_renderer.GetHeight();
                }
                else return 0;
            }
        }

        public bool IsTopDown
        {
            get { return m_renderer != null && m_renderer.IsTopDown(); }
        }
    }
}
