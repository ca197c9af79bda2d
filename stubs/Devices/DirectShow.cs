// Stand-in for the native DirectShow objects behind the capture wrapper (a device): unmanaged structs
// that live in native memory and keep an index into the managed state below. The capture devices
// are the images of the camera folder; each offers two MJPG formats, the image's own size and
// 640x480. Once the graph captures, each memory renderer holds its device's image scaled to the
// chosen format as RGBA32 rows (top-down, bytes B G R A) and counts frames at about 30 a second.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using Devices;

static class NativeObjects
{
    static readonly Dictionary<int, object> s_objects = new Dictionary<int, object>();
    static int s_next;

    public static unsafe T* Create<T>(object state) where T : unmanaged
    {
        T* native = (T*)Marshal.AllocHGlobal(sizeof(T));
        *native = default(T);
        lock (s_objects)
        {
            *(int*)native = ++s_next;
            s_objects[s_next] = state;
        }
        return native;
    }

    public static object Get(int handle)
    {
        lock (s_objects)
            return s_objects[handle];
    }

    public static unsafe void Release(void* native)
    {
        lock (s_objects)
            s_objects.Remove(*(int*)native);
        Marshal.FreeHGlobal((IntPtr)native);
    }

    public static unsafe char* String(string value)
    {
        return (char*)Marshal.StringToHGlobalUni(value);
    }
}

public unsafe struct NativeCollection
{
    int m_handle;

    List<IntPtr> Items { get { return (List<IntPtr>)NativeObjects.Get(m_handle); } }

    public static NativeCollection* GetVideoCaptureDevices()
    {
        List<IntPtr> items = new List<IntPtr>();
        foreach (string image in CameraFolder.Images())
            items.Add((IntPtr)NativeObjects.Create<DSVideoCaptureDevice>(new DSVideoCaptureDevice.State(image)));
        return NativeObjects.Create<NativeCollection>(items);
    }

    public static NativeCollection* GetVideoRenderers()
    {
        List<IntPtr> items = new List<IntPtr> { (IntPtr)NativeObjects.String("DSMemoryRenderer") };
        return NativeObjects.Create<NativeCollection>(items);
    }

    public int GetCount() { return Items.Count; }

    public void* GetItem(int index) { return (void*)Items[index]; }
}

public unsafe struct DSVideoCaptureDevice
{
    int m_handle;

    internal class State
    {
        public readonly string Image;
        public readonly char* FriendlyName;
        public readonly Size[] Sizes;
        public int FormatIndex;

        public State(string image)
        {
            Image = image;
            FriendlyName = NativeObjects.String(CameraFolder.Name(image));
            using (Image picture = System.Drawing.Image.FromFile(image))
                Sizes = new[] { picture.Size, new Size(640, 480) };
        }
    }

    internal State Device { get { return (State)NativeObjects.Get(m_handle); } }

    public char* GetFriendlyName() { return Device.FriendlyName; }

    public void EnableDevice() { }
}

public unsafe struct _AMMediaType
{
    int m_handle;
    public uint subtype;
    public int width;
    public int height;
    public long avgTimePerFrame;
}

public unsafe struct CameraFormatHelper
{
    int m_handle;

    DSVideoCaptureDevice.State Device { get { return (DSVideoCaptureDevice.State)NativeObjects.Get(m_handle); } }

    const uint MJPG = 'M' | 'J' << 8 | 'P' << 16 | 'G' << 24;

    internal static CameraFormatHelper* Create(DSVideoCaptureDevice.State device)
    {
        return NativeObjects.Create<CameraFormatHelper>(device);
    }

    public int GetFormatCount() { return Device.Sizes.Length; }

    public _AMMediaType* GetFormat(int index)
    {
        // Each call gives a new media type that lives as long as the process, as a format list does.
        _AMMediaType* type = NativeObjects.Create<_AMMediaType>(null);
        type->subtype = MJPG;
        type->width = Device.Sizes[index].Width;
        type->height = Device.Sizes[index].Height;
        type->avgTimePerFrame = 333333;
        return type;
    }

    public _AMMediaType* GetCurrentFormat() { return GetFormat(Device.FormatIndex); }

    public void SetFormat(int index) { Device.FormatIndex = index; }

    public void Release()
    {
        fixed (CameraFormatHelper* self = &this)
            NativeObjects.Release(self);
    }
}

public unsafe struct DSMemoryRenderer
{
    int m_handle;
    public int lastFrameRendered;
    public int topDown;

    public enum BufferFormat { Unknown, RGBA32, YUV2_YUY2_YUYV, UYVY, HDYC }

    internal class State
    {
        public DSVideoCaptureDevice.State Device;
        public int Width, Height;
        public IntPtr Buffer;
        public DateTime Started;
    }

    State Renderer { get { return (State)NativeObjects.Get(m_handle); } }

    internal static DSMemoryRenderer* Create(DSVideoCaptureDevice.State device)
    {
        Size size = device.Sizes[device.FormatIndex];
        State state = new State { Device = device, Width = size.Width, Height = size.Height };
        state.Buffer = Marshal.AllocHGlobal(size.Width * size.Height * 4);
        DSMemoryRenderer* renderer = NativeObjects.Create<DSMemoryRenderer>(state);
        // The rows are delivered top-down.
        renderer->topDown = 1;
        return renderer;
    }

    /// <summary>Scales the device's image into the buffer; from then on frames arrive.</summary>
    internal void Start()
    {
        State state = Renderer;
        using (Image picture = Image.FromFile(state.Device.Image))
        using (Bitmap frame = new Bitmap(state.Width, state.Height, PixelFormat.Format32bppArgb))
        {
            using (Graphics g = Graphics.FromImage(frame))
                g.DrawImage(picture, 0, 0, state.Width, state.Height);
            BitmapData bd = frame.LockBits(new Rectangle(0, 0, state.Width, state.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            byte[] row = new byte[state.Width * 4];
            for (int y = 0; y < state.Height; y++)
            {
                Marshal.Copy(new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride), row, 0, row.Length);
                Marshal.Copy(row, 0, new IntPtr(state.Buffer.ToInt64() + (long)y * row.Length), row.Length);
            }
            frame.UnlockBits(bd);
        }
        state.Started = DateTime.UtcNow;
    }

    public uint GetBufferWidth() { return (uint)Renderer.Width; }
    public uint GetBufferHeight() { return (uint)Renderer.Height; }
    public uint GetBufferStride() { return (uint)Renderer.Width * 4; }
    public BufferFormat GetBufferFormat() { return BufferFormat.RGBA32; }
    public byte* GetBuffer() { return (byte*)Renderer.Buffer; }

    /// <summary>Time of the last frame since capture began, in 100 ns units.</summary>
    public long GetTime() { return (DateTime.UtcNow - Renderer.Started).Ticks; }
}

public unsafe struct MultiVideoCaptureDSGraph
{
    int m_handle;

    class State
    {
        public readonly List<IntPtr> Renderers = new List<IntPtr>();
        // The camera's own clock thread, as a device delivers frames on its own thread.
        public Thread Clock;
        public ManualResetEvent Stop;
    }

    State Graph { get { return (State)NativeObjects.Get(m_handle); } }

    public static MultiVideoCaptureDSGraph* Create()
    {
        return NativeObjects.Create<MultiVideoCaptureDSGraph>(new State());
    }

    public CameraFormatHelper* GetCameraFormatHelper(DSVideoCaptureDevice* device)
    {
        return CameraFormatHelper.Create(device->Device);
    }

    public DSMemoryRenderer* GetMemoryRenderer(DSVideoCaptureDevice* device, bool allowNativeImage)
    {
        DSMemoryRenderer* renderer = DSMemoryRenderer.Create(device->Device);
        lock (Graph.Renderers)
            Graph.Renderers.Add((IntPtr)renderer);
        return renderer;
    }

    public void UseClock(bool useClock) { }

    public void StartCapturing()
    {
        State graph = Graph;
        StopCapturing();
        foreach (IntPtr renderer in graph.Renderers)
            ((DSMemoryRenderer*)renderer)->Start();
        ManualResetEvent stop = graph.Stop = new ManualResetEvent(false);
        graph.Clock = new Thread(() =>
        {
            do
            {
                lock (graph.Renderers)
                    foreach (IntPtr renderer in graph.Renderers)
                        Interlocked.Increment(ref ((DSMemoryRenderer*)renderer)->lastFrameRendered);
            } while (!stop.WaitOne(33));
        }) { IsBackground = true };
        graph.Clock.Start();
    }

    public void StopCapturing()
    {
        State graph = Graph;
        if (graph.Clock != null)
        {
            graph.Stop.Set();
            graph.Clock.Join();
            graph.Stop.Dispose();
            graph.Clock = null;
        }
    }

    public float GetDurationSeconds() { return 0; }
    public void SetVolume(float volume) { }
    public long GetCurrentPosition() { return 0; }
    public long GetDuration() { return 0; }
    public void Rewind() { }

    public void Release()
    {
        StopCapturing();
        // The renderers stay: a CameraRenderer may still read its last frame.
        fixed (MultiVideoCaptureDSGraph* self = &this)
            NativeObjects.Release(self);
    }
}
