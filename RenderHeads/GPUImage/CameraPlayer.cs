/*
 * Opens a named camera through the capture manager and exposes its frames through the polling base
 * class. CameraFormatPair pairs a camera name with an integer format code, which matches the name
 * and format arguments Load takes. GetCameras lists the capture sources that can be passed to
 * Load, and the Update calls inherited from the base class then keep the frame fresh.
 */
using RenderHeads.Video.Capture;

namespace RenderHeads.GPUImage
{
    class CameraFormatPair
    {
        int m_format;
        string m_name;

        public CameraFormatPair(string name, int format)
        {
            m_name = name;
            m_format = format;
        }

        public int Format
        {
            get { return m_format; }
            set { m_format = value; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
    }

    class CameraPlayer : FrameSource
    {
        public CameraPlayer(VideoCaptureManager manager) : base(manager)
        {
        }

        public static string[] GetCameras()
        {
            return VideoCaptureManager.GetVideoCaptureSources();
        }

        /// <summary>
        /// If the manager returns no renderer, the previous frame and counter are left as they
        /// were. Otherwise the first frame is read at once, so GetFrame has data before any Update.
        /// </summary>
        public void Load(string name, int format, bool allowNativeFormat)
        {
            m_renderer = m_captureManager.CreateVideoCapture(name, allowNativeFormat, format);
            if (m_renderer != null)
            {
                // A native format such as RGBA32 or YCbCr is kept as is; otherwise frames are read as
                // RGBA32.
                if (m_renderer.GetNativeFormat() != CameraRenderer.VideoFormat.Format_Unknown)
                {
                    m_frame = m_renderer.GetImageNative();
                }
                else
                {
                    m_frame = m_renderer.GetImageRGBA32();
                }

                // The frame counter restarts at zero so that Update compares against the new
                // renderer's frames, not the old one's.
                m_lastFrameRendered = 0;
            }
        }
    }
}
