using System;

namespace RenderHeads.Video.Capture
{
    public partial class VideoCaptureManager
    {
        /// <summary>
        /// The devices and renderers are listed once, when the class is first used.
        /// </summary>
        static unsafe VideoCaptureManager()
        {
            m_devices = NativeCollection.GetVideoCaptureDevices();
            m_deviceNames = new string[m_devices->GetCount()];
            for (int i = 0; i < m_deviceNames.Length; i++)
            {
                m_deviceNames[i] = new string(((DSVideoCaptureDevice*)m_devices->GetItem(i))->GetFriendlyName());
            }

            m_videoRenderers = NativeCollection.GetVideoRenderers();
            m_videoRendererNames = new string[m_videoRenderers->GetCount()];
            for (int i = 0; i < m_videoRendererNames.Length; i++)
            {
                m_videoRendererNames[i] = new string((char*)m_videoRenderers->GetItem(i));
            }
        }

        public unsafe VideoCaptureManager()
        {
            m_graph = MultiVideoCaptureDSGraph.Create();
        }

        /// <summary>
        /// The name match is exact; null when no device has that name.
        /// </summary>
        static unsafe DSVideoCaptureDevice* FindCaptureDevice(string name)
        {
            for (int i = 0; i < m_deviceNames.Length; i++)
            {
                if (m_deviceNames[i] == name)
                {
                    return (DSVideoCaptureDevice*)m_devices->GetItem(i);
                }
            }
            return null;
        }
    }
}
