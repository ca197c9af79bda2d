/*
 * Exposes native video capture objects, held as raw pointers, to managed code. VideoCaptureManager
 * owns a capture graph and a format helper. It finds a capture device by name, can select a format
 * index, and returns a CameraRenderer bound to that device's memory renderer. CameraRenderer reads
 * frame size, buffer format, frame counter, timestamp and orientation straight from that renderer,
 * and caches the device's name and format list when it is constructed. Callers poll the frame
 * counter to detect new frames, and both classes release their native helpers through Dispose.
 */
using System;

namespace RenderHeads.Video.Capture
{
    public partial class CameraRenderer: IDisposable
    {
        /// <summary>
        /// Public names for the renderer's buffer formats; any buffer format without a mapping is
        /// reported as Format_Unknown.
        /// </summary>
        public enum VideoFormat {
            Format_Unknown,
            Format_RGBA32,
            Format_YCbCr_YUV2_422,
            Format_YCbCr_UYVY_422,
            Format_YCbCr_HDYC_422
        };
        
        /// <summary>
        /// Copied from the device at construction and writable afterwards, so it can differ from
        /// DeviceName.
        /// </summary>
        string m_friendlyName;

        /// <summary>
        /// Of the pointers held here, only m_formatHelper is released by this class; the renderer,
        /// graph and device are not freed here.
        /// </summary>
        unsafe DSMemoryRenderer* m_renderer;
        unsafe MultiVideoCaptureDSGraph* m_graph;
        
        /// <summary>
        /// Both buffers start null and are allocated only when the computed size is positive; a
        /// zero size leaves any earlier buffer in place.
        /// </summary>
        byte[] m_buffer;
        byte[] m_buffer32;

        unsafe DSVideoCaptureDevice* m_captureDevice;

        CameraFormat[] m_formats;

        unsafe CameraFormatHelper* m_formatHelper;

        /// <summary>
        /// When captureDevice is null, the name, format helper and format list are left unset.
        /// </summary>
        public unsafe CameraRenderer(MultiVideoCaptureDSGraph* graph, DSMemoryRenderer* renderer, DSVideoCaptureDevice* captureDevice)
        {
            m_buffer = null;
            m_buffer32 = null;

            m_graph = graph;
            m_renderer = renderer;
            m_captureDevice = captureDevice;
            if (captureDevice != null)
            {
                m_friendlyName = new string(captureDevice->GetFriendlyName());
                // The helper obtained here is the one FreeFormatHelper releases.
                m_formatHelper = m_graph->GetCameraFormatHelper(m_captureDevice);

                BuildCaptureFormatList();
            }
        }

        #region "helper methods"

        /// <summary>
        /// The pointer is cleared after Release, so a second call does nothing.
        /// </summary>
        unsafe void FreeFormatHelper()
        {
            if (m_formatHelper != null)
            {
                m_formatHelper->Release();
                m_formatHelper = null;
            }
        }

        #endregion

        #region "Properties"
        public unsafe string DeviceName
        {
            get
            {
                // Asks the device for its name on every call instead of returning the cached
                // FriendlyName.
                return new string(m_captureDevice->GetFriendlyName());
            }
        }

        public string FriendlyName
        {
            get { return m_friendlyName; }
            set { m_friendlyName = value;  }
        }
        #endregion

        #region Public Methods
        public unsafe uint GetWidth()
        {
            return m_renderer->GetBufferWidth();
        }

        public unsafe uint GetHeight()
        {
            return m_renderer->GetBufferHeight();
        }

        public CameraFormat[] GetAvailableFormats()
        {
            return m_formats;
        }

        public unsafe CameraFormat GetCurrentFormat()
        {
            _AMMediaType* format = m_formatHelper->GetCurrentFormat();
            return ConvertFormat(format, 0, -1);
        }

        public unsafe int GetLastFrameRendered()
        {
            return m_renderer->lastFrameRendered;
        }

        public unsafe bool IsNewFrameReady(int lastFrameRendered)
        {
            // Tests for inequality rather than greater-than, so any change in the counter counts
            // as a new frame; a stored 41 against a renderer value of 42 returns true.
            return lastFrameRendered != (int)(m_renderer->lastFrameRendered);
        }

        public unsafe VideoFormat GetNativeFormat()
        {
            DSMemoryRenderer.BufferFormat bufferFormat = m_renderer->GetBufferFormat();
            switch (bufferFormat)
            {
                case DSMemoryRenderer.BufferFormat.RGBA32:
                    return VideoFormat.Format_RGBA32;
                case DSMemoryRenderer.BufferFormat.YUV2_YUY2_YUYV:
                    return VideoFormat.Format_YCbCr_YUV2_422;
                case DSMemoryRenderer.BufferFormat.UYVY:
                    return VideoFormat.Format_YCbCr_UYVY_422;
                case DSMemoryRenderer.BufferFormat.HDYC:
                    return VideoFormat.Format_YCbCr_HDYC_422;
                default:
                    break;
            }
            return VideoFormat.Format_Unknown;
        }

        public unsafe ulong GetFrameTime()
        {
            return (ulong)m_renderer->GetTime();
        }

        public unsafe bool IsTopDown()
        {
            // The renderer exposes orientation as an integer flag, and any nonzero value means
            // top-down.
            return m_renderer->topDown != 0;
        }
        #endregion

        #region "Buffer Methods"
        unsafe void BuildBufferNative()
        {
            // Sized from stride rather than width, so row padding is included; a stride of 1280
            // and a height of 480 give 614400 bytes.
            int validPixels = (int)(m_renderer->GetBufferStride() * m_renderer->GetBufferHeight());

            if (validPixels > 0)
            {
                m_buffer = new byte[validPixels];
            }
        }

        unsafe void BuildBuffer32()
        {
            // Four bytes per pixel with no padding; 640 by 480 gives 1228800 bytes.
            int validPixels = (int)(m_renderer->GetBufferWidth() * m_renderer->GetBufferHeight()) * 4;

            if (validPixels > 0)
            {
                m_buffer32 = new byte[validPixels];
            }            
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Native cleanup runs only on the disposing path; a call with false releases nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeFormatHelper();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }

    public partial class VideoCaptureManager : IDisposable
    {
        /// <summary>
        /// Static, so every manager instance shares the same device and renderer lists.
        /// </summary>
        static unsafe NativeCollection* m_devices;
        static string[] m_deviceNames;

        static unsafe NativeCollection* m_videoRenderers;
        static string[] m_videoRendererNames;

        /// <summary>
        /// Holds at most one helper at a time; CreateVideoCapture releases the previous one before
        /// replacing it.
        /// </summary>
        unsafe CameraFormatHelper* m_formatHelper;

        unsafe MultiVideoCaptureDSGraph* m_graph;

        #region "helper methods"
        unsafe void FreeCameraGraph()
        {
            // Capture is stopped before the format helper and then the graph are released; a repeat
            // call finds the graph already gone.
            if (m_graph != null)
                StopCapturing();

            if (m_formatHelper != null)
            {
                m_formatHelper->Release();
                m_formatHelper = null;
            }

            if (m_graph != null)
            {
                m_graph->Release();
                m_graph = null;
            }
        }
        #endregion

        #region Functionality Methods - static
        /// <summary>
        /// Returns the static array itself, so callers share one instance.
        /// </summary>
        public static string[] GetVideoCaptureSources()
        {
            return m_deviceNames;
        }

        public static string[] GetVideoRenderers()
        {
            return m_videoRendererNames;
        }

        /// <summary>
        /// An unknown name is ignored.
        /// </summary>
        public static unsafe void ConfigCaptureSource(string name)
        {
            DSVideoCaptureDevice* device = FindCaptureDevice(name);
            if (device != null)
                device->EnableDevice();
        }
        #endregion

        #region Functionality Methods - instance
        public unsafe CameraRenderer CreateVideoCapture(string name, bool allowNativeImage, int formatIndex)
        {
            CameraRenderer cameraRenderer = null;

            DSVideoCaptureDevice* device = FindCaptureDevice(name);
            if (device != null)
            {
                // A negative formatIndex keeps the device's current format and leaves any earlier
                // helper untouched.
                if (formatIndex >= 0)
                {
                    if (m_formatHelper != null)
                        m_formatHelper->Release();
                    m_formatHelper = m_graph->GetCameraFormatHelper(device);
                    m_formatHelper->SetFormat(formatIndex);
                }

                // Returns null when the device is not found or no renderer is produced.
                DSMemoryRenderer* renderer = m_graph->GetMemoryRenderer(device, allowNativeImage);
                if (renderer != null)
                {
                    cameraRenderer = new CameraRenderer(m_graph, renderer, device);
                }
            }

            return cameraRenderer;
        }

        public unsafe float GetDurationSeconds()
        {
            return m_graph->GetDurationSeconds();
        }

        public unsafe void SetVolume(float volume)
        {
            m_graph->SetVolume(volume);
        }

        public unsafe void StartCapturing()
        {
            // The graph clock is turned off before capture starts.
            m_graph->UseClock(false);
            m_graph->StartCapturing();
        }

        public unsafe void StopCapturing()
        {
            m_graph->StopCapturing();
        }

        public unsafe bool IsComplete()
        {
            // Reports completion once the position reaches or passes the duration.
            return m_graph->GetCurrentPosition() >= m_graph->GetDuration();
        }

        public unsafe void Rewind()
        {
            m_graph->Rewind();
        }
        #endregion

        #region IDisposable
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stops capture and releases the helper and graph.
                FreeCameraGraph();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
