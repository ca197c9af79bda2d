using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SlimDX.Direct3D9;
using SlimDX;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace RenderHeads.GPUImage
{
    /// <summary>
    ///     Used for managing and maintaining an effect for a real time video feed.  You can feed in a video feed through a
    ///     Bitmap or Graphics class.  The class uses DirectX/HLSL shaders to draw the images.  We do this to avoid constantly
    ///     have to initialize a directX device and have to create textures every time we want to apply an effect.  This allows
    ///     us to maintain a directX device by caching textures and reading the back buffer to be converted into a Bitmap class.
    ///     You can optionally specify how the video will conform to the viewport after the effects have been applied. ie. crop
    ///     or
    ///     resize.
    /// </summary>
    public class RenderContext
    {
        private int m_adapterOrdinal;
        private DeviceType m_deviceType;
        private CreateFlags m_createFlags;

        private PresentParameters m_presentParams;
        private int m_maxBBWidth;
        private int m_maxBBHeight;
        private int m_maxTexWidth;
        private int m_maxTexHeight;
        private Control m_parentControl;
        private string m_shaderPath;

        private Direct3DEx m_d3dManager;

        private DeviceEx m_device;
        private Format m_floatTargetFormat;
        private bool m_hintUseFloatTargets;

        private Surface m_backBuffer;
        private Surface m_systemMemorySurface;

        private IImageFilter m_curMaterial;
        private TextureCache m_textureCache;

        public IImageFilter Material
        {
            get { return m_curMaterial; }
            set { m_curMaterial = value; }
        }

        private Direct3DEx Manager
        {
            get { return m_d3dManager; }
        }

        /// <summary>
        ///     Gets the pointer to the backbuffer of the Direct3D device.
        /// </summary>
        /// <value>The pointer to the backbuffer of the Direct3D device.</value>
        public IntPtr BackBufferPointer
        {
            get { return m_backBuffer.ComPointer; }
        }

        /// <summary>
        ///     The directory containing the .fx shader files
        /// </summary>
        public string ShaderPath
        {
            get { return m_shaderPath; }
            set { m_shaderPath = value; }
        }

        /// <summary>
        ///     The graphics device
        /// </summary>
        public DeviceEx GraphicsDevice
        {
            get { return m_device; }
        }

        /// <summary>
        ///     Maximum width of the backbuffer
        /// </summary>
        public int MaxBBWidth
        {
            get { return m_maxBBWidth; }
        }

        /// <summary>
        ///     Maximum height of the backbuffer
        /// </summary>
        public int MaxBBHeight
        {
            get { return m_maxBBHeight; }
        }


        public bool HintUseFloatTargets
        {
            get { return m_hintUseFloatTargets; }
            set { m_hintUseFloatTargets = value; }
        }

        public bool SupportFloatTargets
        {
            get { return m_floatTargetFormat != 0; }
        }

        public Format FloatTargetFormat
        {
            get { return m_floatTargetFormat; }
        }

        /// Gets the client rect of the window that will contain the results of the video feed.
        public Rectangle ClientRect
        {
            get
            {
                if (OverrideClientRect == null)
                {
                    return Control.FromHandle(m_presentParams.DeviceWindowHandle).ClientRectangle;
                }
                else
                {
                    return (Rectangle) OverrideClientRect;
                }
            }
        }

        /// <summary>
        ///     Gets or sets the client rect of the area you want the RenderContext to draw into.
        ///     If left null, it will default to the window's rect converted from the handle.
        /// </summary>
        public Rectangle? OverrideClientRect { get; set; }

        /// <summary>
        ///     Gets the client rect of the RenderContext's BackBuffer
        /// </summary>
        public Rectangle BackBufferRect
        {
            get { return new Rectangle(0, 0, m_presentParams.BackBufferWidth, m_presentParams.BackBufferHeight); }
        }


        /// Gets the texture cache used to reduce number of GDI texture allocations.
        public TextureCache TextureCache
        {
            get { return m_textureCache; }
        }


        [DllImport("Kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void MoveMemory(IntPtr dest, IntPtr src, Int32 size);

        private PositionTextured2[] m_quadVertices = new PositionTextured2[4];

        public RenderContext()
        {
            m_maxBBWidth = 2048;
            m_maxBBHeight = 2048;
            m_maxTexWidth = 2048;
            m_maxTexHeight = 2048;
            m_shaderPath = Application.StartupPath;
            m_parentControl = null;
            m_floatTargetFormat = Format.Unknown;
            m_hintUseFloatTargets = false;

            m_d3dManager = new Direct3DEx();
            m_adapterOrdinal = 0;

            if (Manager.Adapters.Count > 0)
                m_adapterOrdinal = Manager.Adapters.DefaultAdapter.Adapter;

            m_deviceType = DeviceType.Hardware;
            m_createFlags = CreateFlags.Multithreaded | CreateFlags.FpuPreserve;

            m_presentParams = new PresentParameters();
            m_presentParams.Windowed = true;
            m_presentParams.SwapEffect = SwapEffect.Discard;
            m_presentParams.EnableAutoDepthStencil = false;
            m_presentParams.PresentFlags |= PresentFlags.LockableBackBuffer;
            m_presentParams.Multisample = MultisampleType.None;
            m_presentParams.BackBufferFormat = Format.Unknown;
            m_presentParams.BackBufferWidth = m_maxBBWidth;
            m_presentParams.BackBufferHeight = m_maxBBHeight;
            m_presentParams.PresentationInterval = PresentInterval.Immediate;
            m_presentParams.BackBufferCount = 1;
            m_presentParams.DeviceWindowHandle = IntPtr.Zero;

            int testMaxTexWidth, testMaxTexHeight;
            GetMaxTextureSize(out testMaxTexWidth, out testMaxTexHeight);
            m_textureCache = new TextureCache(testMaxTexWidth, testMaxTexHeight);
            m_textureCache.Init(this);
        }

        /// <summary>
        ///     Copy the back buffer from the device to a texture, then to a bitmap and return per formance statistics
        /// </summary>
        /// <param name="sw">
        ///     A TextWriter class will statistics will be written for performance information.
        ///     This parameter is optional and can be null.
        /// </param>
        /// <param name="width">BackBuffer width pixels to grab.  Top left corner.</param>
        /// <param name="height">BackBuffer height pixels to grab.  Top left corner.</param>
        /// <param name="copiesPerSecond">number of BackBuffer copies per second (approximation).</param>
        /// <param name="mbPerSecond">MB/S of data being copied (approximation).</param>
        /// <param name="msPerCopy">Time of each copy operation (approximation)</param>
        public void TestBackBufferGrabSpeed(StreamWriter sw, int width, int height, out float copiesPerSecond,
            out float mbPerSecond, out float msPerCopy)
        {
            // The grab reads from the back buffer, so it is no larger than that.
            width = Math.Min(width, m_presentParams.BackBufferWidth);
            height = Math.Min(height, m_presentParams.BackBufferHeight);
            var bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // do the test
            int testLengthMs = 1000;

            int iterations = 0;
            Stopwatch stopwatch = Stopwatch.StartNew();
            // Each test runs for at least one second of wall time, so a slow single copy can push
            // the duration well past it.
            while (stopwatch.ElapsedMilliseconds < testLengthMs)
            {
                GetBackBuffer(bmp, new Rectangle(0, 0, width, height));
                iterations++;
            }
            
            stopwatch.Stop();
            float durationSeconds = stopwatch.ElapsedMilliseconds/1000.0f;

            bmp.Dispose();

            copiesPerSecond = iterations/durationSeconds;

            // Each grab is counted as width*height*4 bytes, e.g. 1920x1080 gives about 7.9 MB per
            // copy.
            float mbCopied = iterations*((width*height*4)/(1024.0f*1024.0f));
            mbPerSecond = mbCopied/durationSeconds;

            // If no iteration ran this divides by zero; float division yields infinity or NaN
            // rather than throwing.
            msPerCopy = ((float) stopwatch.ElapsedMilliseconds)/(float) iterations;

            if (sw != null)
                sw.WriteLine(String.Format("BackBufferGrab {0}x{1}: {2}ms, {3}/s, {4}MB/s",
                    width, height, msPerCopy, copiesPerSecond, mbPerSecond));
        }


        /// <summary>
        ///     Upload bytes data to a texture and return per formance statistics.
        ///     The bytes are copied into the texture, then GraphicsDevice.SetTexture is called on the texture
        ///     to force a texture update.
        /// </summary>
        /// <param name="sw">
        ///     A TextWriter class will statistics will be written for performance information.
        ///     This parameter is optional and can be null.
        /// </param>
        /// <param name="width">Texture width in pixels for upload operation.</param>
        /// <param name="height">Texture height in pixels for upload operation.</param>
        /// <param name="copiesPerSecond">number of Texture copies per second (approximation).</param>
        /// <param name="mbPerSecond">MB/S of data being copied (approximation).</param>
        /// <param name="msPerCopy">Time of each copy operation (approximation)</param>
        public void TestTextureUploadSpeed(StreamWriter sw, int width, int height, out float copiesPerSecond,
            out float mbPerSecond, out float msPerCopy)
        {
            var texture = m_textureCache.GetTexture(width, height, false);
            byte[] testData = new byte[width*height*4];

            // do the test
            int testLengthMs = 1000;

            int iterations = 0;
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (stopwatch.ElapsedMilliseconds < testLengthMs)
            {
                CopyDataIntoTexture(texture, testData, width*4, height, false);
                iterations++;
            }
            stopwatch.Stop();
            float durationSeconds = stopwatch.ElapsedMilliseconds/1000.0f;

            m_textureCache.ReleaseTexture(ref texture);

            copiesPerSecond = iterations/durationSeconds;
            float mbCopied = iterations*(testData.Length/(1024.0f*1024.0f));
            mbPerSecond = mbCopied/durationSeconds;
            msPerCopy = (float) stopwatch.ElapsedMilliseconds/(float) iterations;

            if (sw != null)
                sw.WriteLine(String.Format("TextureUpload {0}x{1}: {2}ms, {3}/s, {4}MB/s",
                    width, height, msPerCopy, copiesPerSecond, mbPerSecond));
        }


        /// <summary>
        ///     Upload a quarter of the texture area of bytes data to a texture and return per formance statistics.
        ///     The bytes are copied into the texture, then GraphicsDevice.SetTexture is called on the texture
        ///     to force a texture update.
        /// </summary>
        /// <param name="sw">
        ///     A TextWriter class will statistics will be written for performance information.
        ///     This parameter is optional and can be null.
        /// </param>
        /// <param name="width">Texture width in pixels for upload operation.</param>
        /// <param name="height">Texture height in pixels for upload operation.</param>
        /// <param name="copiesPerSecond">number of Texture copies per second (approximation).</param>
        /// <param name="mbPerSecond">MB/S of data being copied (approximation).</param>
        public void TestTexturePortionUploadSpeed(StreamWriter sw, int width, int height, out float copiesPerSecond,
            out float mbPerSecond)
        {
            // Dimensions are doubled so the texture is four times the requested area, and each
            // upload fills only the top-left quarter of the requested size.
            width *= 2;
            height *= 2;

            var texture = m_textureCache.GetTexture(width, height, false);
            byte[] testData = new byte[width*height*4];

            // do the test
            int testLengthMs = 1000;

            int iterations = 0;
            Stopwatch stopwatch = Stopwatch.StartNew();
            while (stopwatch.ElapsedMilliseconds < testLengthMs)
            {
                // This overload takes the image width in pixels plus a pixel size, unlike the
                // other overload, which takes a byte pitch.
                CopyDataIntoTexture(texture, testData, width, height, 4, false, new Rectangle(0, 0, width/2, height/2));
                iterations++;
            }

            float durationSeconds = stopwatch.ElapsedMilliseconds/1000.0f;

            m_textureCache.ReleaseTexture(ref texture);

            copiesPerSecond = iterations/durationSeconds;
            // The MB figure counts the whole doubled buffer, not the quarter actually copied, so
            // it reads four times the bytes transferred.
            float mbCopied = iterations*(testData.Length/(1024.0f*1024.0f));
            mbPerSecond = mbCopied/durationSeconds;
        }

        /// <summary>
        ///     Determine the maximum texture size which the hardware will allow for creating textures.
        /// </summary>
        public void GetMaxTextureSize(out int maxTexWidth, out int maxTexHeight)
        {
            // Failing the hardware check switches this context to the Reference device for all
            // later device creation, not just for this query.
            if (!Manager.CheckDeviceType(m_adapterOrdinal, m_deviceType, Format.X8R8G8B8, Format.A8R8G8B8,
                true))
            {
                // reference fallback
                m_deviceType = DeviceType.Reference;
                if (!Manager.CheckDeviceType(m_adapterOrdinal, m_deviceType, Format.X8R8G8B8, Format.A8R8G8B8,
                    true))
                {
                    // Zero sizes reach the TextureCache constructor when neither device type
                    // supports the formats.
                    maxTexWidth = maxTexHeight = 0;
                    return;
                }
            }

            var caps = Manager.GetDeviceCaps(m_adapterOrdinal, m_deviceType);
            maxTexWidth = caps.MaxTextureWidth;
            maxTexHeight = caps.MaxTextureHeight;
        }


        /// <summary>
        ///     This function will check the device capabilities, modify flags as needed, and determine the maxTex size
        /// </summary>
        /// <param name="forceSoftwareRender">Force to use 'Reference' (slow) device.</param>
        /// <param name="warnings">Warning will be appended to this list</param>
        /// <returns></returns>
        public bool FindBestDevice(bool forceSoftwareRender, ref List<string> warnings, ref int maxWidth,
            ref int maxHeight)
        {
            if (forceSoftwareRender)
            {
                m_deviceType = DeviceType.Reference;
            }

            // The early returns leave m_deviceType possibly already changed to Reference by
            // forceSoftwareRender.
            if (Manager.AdapterCount <= 0)
                return false;

            if (!Manager.CheckDeviceType(m_adapterOrdinal, m_deviceType, Format.X8R8G8B8, Format.A8R8G8B8,
                true))
            {
                return false;
            }

            var caps = Manager.GetDeviceCaps(m_adapterOrdinal, m_deviceType);
            // Pixel shader model 2.0 is the minimum; below it the device falls back to Reference,
            // and the caps read later reflect that device type.
            if (caps.PixelShaderVersion < new Version(2, 0))
            {
                warnings.Add(String.Format(
                    "Shader version not adequate for hardware acceleration.  You have: vs{0} ps{1}. Requires: version 2.0.",
                    caps.VertexShaderVersion.ToString(),
                    caps.PixelShaderVersion.ToString()));
                m_deviceType = DeviceType.Reference;
            }

            // The float format stays A32B32G32R32F if it matches a D24X8 depth buffer, otherwise
            // A16B16G16R16F is tried, and if that fails too it becomes Unknown and
            // SupportFloatTargets reports false.
            m_floatTargetFormat = Format.A32B32G32R32F;
            if (
                !Manager.CheckDepthStencilMatch(m_adapterOrdinal, m_deviceType, Format.X8R8G8B8,
                    m_floatTargetFormat,
                    Format.D24X8))
            {
                m_floatTargetFormat = Format.A16B16G16R16F;
                if (
                    !Manager.CheckDepthStencilMatch(m_adapterOrdinal, m_deviceType, Format.X8R8G8B8,
                        m_floatTargetFormat,
                        Format.D24X8))
                    m_floatTargetFormat = Format.Unknown;
            }


            // Caps are read again because the device type may have changed to Reference above.
            caps = Manager.GetDeviceCaps(m_adapterOrdinal, m_deviceType);
            bool requiresSquareTextures = ((caps.TextureCaps & TextureCaps.SquareOnly) > 0);
            bool supportsNonPow2Conditional = ((caps.TextureCaps & TextureCaps.NonPow2Conditional) > 0);
            bool requiresPow2Textures = ((caps.TextureCaps & TextureCaps.Pow2) > 0);

            // Non-square, non-power-of-two textures are needed for arbitrary video frames, so a
            // device that only conditionally allows them is accepted.
            if (requiresSquareTextures || (requiresPow2Textures && !supportsNonPow2Conditional))
            {
                warnings.Add(String.Format("Arbitrary dimension textures not supported. ({0}, {1}, {2})",
                    requiresSquareTextures, requiresPow2Textures,
                    supportsNonPow2Conditional));
                m_deviceType = DeviceType.Reference;
            }

            // The vertex processing flag is ORed in, so calling this twice can leave both hardware
            // and software flags set.
            if ((caps.DeviceCaps & DeviceCaps.HWTransformAndLight) > 0)
                m_createFlags |= CreateFlags.HardwareVertexProcessing;
            else
                m_createFlags |= CreateFlags.SoftwareVertexProcessing;

            if (maxWidth > caps.MaxTextureWidth || maxHeight > caps.MaxTextureHeight)
            {
                warnings.Add(String.Format(
                    "Your graphics hardware does not support the requested texture size: {0}x{1}.  Forcing to {2}x{3}.",
                    maxWidth, maxHeight, caps.MaxTextureWidth, caps.MaxTextureHeight));
            }
            // Requested sizes are clamped to the device limit with a floor of 64, e.g. 4096 on a
            // 2048 device becomes 2048; the clamped values are written back to the caller.
            m_maxTexWidth = maxWidth = Math.Max(64, Math.Min(maxWidth, caps.MaxTextureWidth));
            m_maxTexHeight = maxHeight = Math.Max(64, Math.Min(maxHeight, caps.MaxTextureHeight));

            if (m_deviceType == DeviceType.Reference)
                warnings.Add(
                    "Your graphics hardware is not adequate for this applications needs.  We will attempt to run in software emulation mode, however this will be extremely slow and is not representative of the applications real world performance");

            return true;
        }

        /// <summary>
        ///     Call before using any other method on the Graphics Device
        /// </summary>
        public void Create(Control control)
        {
            m_parentControl = control;
            // With no control, a hidden control sized to the max texture size hosts the device;
            // Destroy later recognises it by its text.
            if (m_parentControl == null)
            {
                m_maxBBWidth = m_maxTexWidth;
                m_maxBBHeight = m_maxTexHeight;
                m_parentControl = new Control("MDXDummyControl", 0, 0, m_maxBBWidth, m_maxBBHeight);
            }
            else
            {
                // A real control sizes the back buffer to its screen's working area, not to the
                // control itself.
                m_maxBBWidth = Screen.FromControl(control).WorkingArea.Width;
                m_maxBBHeight = Screen.FromControl(control).WorkingArea.Height;
            }

            m_presentParams.BackBufferWidth = m_maxBBWidth;
            m_presentParams.BackBufferHeight = m_maxBBHeight;
            m_presentParams.DeviceWindowHandle = m_parentControl.Handle;

            // The back buffer is forced to A8R8G8B8 because the bitmap copies assume 4 bytes per
            // pixel.
            m_presentParams.BackBufferFormat = Format.A8R8G8B8;

            m_device = new DeviceEx(Manager, m_adapterOrdinal, m_deviceType, m_parentControl.Handle, m_createFlags,
                m_presentParams);

            // Content must load after the device exists, since it fetches the device's back
            // buffer.
            LoadGraphicsContent(true);

            // After this line SlimDX calls no longer throw on failed HRESULTs, so later device
            // errors must be detected from return values.
            Configuration.ThrowOnError = false;
            // The quad is built for the full texture, so the default UVs span 0..1.
            InitRegionQuad(m_maxTexWidth, m_maxTexHeight);
        }

        public delegate void BasicDelegate();

        public event BasicDelegate OnDeviceLost;
        public event BasicDelegate OnDeviceReset;

        /// <summary>
        ///     Resets the device and any internal resources.  If using a method which is not a part of RenderContext directly and
        ///     the device is lost, you are responsible for handling the device lost and reset semantics.
        /// </summary>
        public void ResetDevice()
        {
            // The back buffer and system surface references must be released before ResetEx, or
            // the reset fails while default-pool resources remain alive.
            UnloadGraphicsContent(false);

            if (m_textureCache != null)
            {
                m_textureCache.Deinit();
                m_textureCache.Init(this);
            }

            // Subscribers get OnDeviceLost before the reset so they can free their own
            // default-pool resources first.
            if (OnDeviceLost != null)
                OnDeviceLost();
            // The same present parameters are reused, so the back buffer keeps the size chosen in
            // Create.
            m_device.ResetEx(new PresentParameters[] { m_presentParams });
            LoadGraphicsContent(false);
            if (OnDeviceReset != null)
                OnDeviceReset();
        }

        /// <summary>
        ///     Runs a series of benchmarks to determine the speed of texture upload, texture download
        /// </summary>
        public void Benchmark()
        {
            // The log is written to the current working directory, overwriting any earlier file of
            // that name.
            var logFile = File.CreateText("benchmark.txt");

            float bbcps01, bbmbps01, bbmscp01;
            TestBackBufferGrabSpeed(logFile, 256, 256, out bbcps01, out bbmbps01, out bbmscp01);

            float bbcps02, bbmbps02, bbmscp02;
            TestBackBufferGrabSpeed(logFile, 512, 512, out bbcps02, out bbmbps02, out bbmscp02);

            float bbcps03, bbmbps03, bbmscp03;
            TestBackBufferGrabSpeed(logFile, 1024, 1024, out bbcps03, out bbmbps03, out bbmscp03);


            float bbcps04, bbmbps04, bbmscp04;
            TestBackBufferGrabSpeed(logFile, 1920, 1080, out bbcps04, out bbmbps04, out bbmscp04);

            float bbcps05, bbmbps05, bbmscp05;

            TestBackBufferGrabSpeed(logFile, 2048, 2048, out bbcps05, out bbmbps05, out bbmscp05);


            float ucps01, umbps01, ums01;
            TestTextureUploadSpeed(logFile, 256, 256, out ucps01, out umbps01, out ums01);

            float ucps02, umbps02, ums02;
            TestTextureUploadSpeed(logFile, 512, 512, out ucps02, out umbps02, out ums02);

            float ucps03, umbps03, ums03;
            TestTextureUploadSpeed(logFile, 1024, 1024, out ucps03, out umbps03, out ums03);

            float ucps04, umbps04, ums04;
            TestTextureUploadSpeed(logFile, 1920, 1080, out ucps04, out umbps04, out ums04);

            logFile.Close();
        }

        /// <summary>
        ///     Releases all resources
        /// </summary>
        public void Destroy()
        {
            // Resources go in dependency order: surfaces, then cached textures, then the device,
            // then the Direct3D object.
            UnloadGraphicsContent(true);

            if (m_textureCache != null)
            {
                m_textureCache.Deinit();
                m_textureCache = null;
            }

            if (m_device != null)
            {
                m_device.Dispose();
                m_device = null;
            }

            if (m_d3dManager != null)
            {
                m_d3dManager.Dispose();
                m_d3dManager = null;
            }

            if (m_parentControl != null)
            {
                // Only the hidden control created in Create is disposed; a caller's control is
                // left to its owner.
                if (m_parentControl.Text == "MDXDummyControl")
                {
                    m_parentControl.Dispose();
                    m_parentControl = null;
                }
            }
        }

        /// <summary>
        ///     Tells the device to clear the back buffer (transparent) and to begin a new drawing.
        ///     Associated with a call to EndRender
        /// </summary>
        public void BeginRender()
        {
            // Clearing to transparent matters because the back buffer is A8R8G8B8 and is read back
            // into bitmaps with alpha.
            m_device.Clear(ClearFlags.Target, Color.Transparent, 1.0f, 0);

            m_device.BeginScene();
        }

        /// <summary>
        ///     Tells the device to begin a new drawing without clearing the backbuffer...use this only when you need to clear a
        ///     certain area you don't want to clear.
        ///     Associated with a call to EndRender
        /// </summary>
        public void BeginRenderNoClear()
        {
            m_device.BeginScene();
        }

        /// <summary>
        ///     Tells the device to end rendering and present to the screen.  Make sure to call BeginRender
        /// </summary>
        public void EndRender(bool present)
        {
            m_device.EndScene();

            if (present)
            {
                Present(m_presentParams.DeviceWindowHandle);
            }
        }

        /// <summary>
        ///     Tells the device to put what is in the back buffer to the front buffer
        /// </summary>
        public void Present(IntPtr windowHandle)
        {
            //this can be called outside of BeginRender/EndRender
            Rectangle r = Control.FromHandle(windowHandle).ClientRectangle;
            // The present rectangle is clipped to the back buffer so a window larger than it is
            // not stretched from outside its bounds.
            r.Width = Math.Min(r.Width, m_presentParams.BackBufferWidth);
            r.Height = Math.Min(r.Height, m_presentParams.BackBufferHeight);
            m_device.Present(r, r, windowHandle);
        }

        /// <summary>
        ///     Creates an DX effect from a resource
        /// </summary>
        public Effect CreateEffectFromResource(string name)
        {
            // The calling assembly is the one searched, so resources must be embedded in the
            // caller, not in this library.
            var assm = System.Reflection.Assembly.GetCallingAssembly();

            if (assm != null)
            {
                Stream stream = assm.GetManifestResourceStream(name);

                if (stream != null)
                    using (stream)
                        return Effect.FromStream(m_device, stream, ShaderFlags.None);
            }

            return null;
        }

        /// <summary>
        ///     Create a DX 9.0 effect from a shader file with the given name
        /// </summary>
        public Effect CreateEffect(string filename)
        {
            string errorMessage = string.Empty;
            Effect toReturn = null;

            // A "b" is appended to the extension, so CreateEffect("x.fx") loads "x.fxb" from
            // ShaderPath.
            filename = Path.Combine(m_shaderPath, filename + "b");

            if (!File.Exists(filename))
            {
                throw new FileNotFoundException("File doesn't exist", filename);
            }

            toReturn = Effect.FromFile(m_device, filename, null, null, string.Empty, ShaderFlags.None, null,
                out errorMessage);

            // Any non-empty error text is treated as failure, even when the effect was created.
            if (errorMessage != string.Empty)
                throw new Exception("Error creating effect " + filename + " " + errorMessage);

            return toReturn;
        }


        /// <summary>
        ///     Loads a texture from either a resource or a file.
        /// </summary>
        public Texture LoadTexture(Stream stream)
        {
            return Texture.FromStream(m_device, stream, 0, 0, 1, Usage.None, Format.Unknown, Pool.Default,
                Filter.None, Filter.None, 0);
        }

        /// <summary>
        ///     Loads a texture from either a resource or a file.
        /// </summary>
        public Texture LoadTexture(string filename)
        {
            return Texture.FromFile(m_device, filename);
        }


        /// <summary>
        ///     Copy data from a surface directly into a System.Drawing.Bitmap
        /// </summary>
        /// <param name="targetBitmap">The bitmap which is to receive the data</param>
        /// <param name="targetArea">Region of the bitmap to be filled (source surface will be stretched to fit if necessary)</param>
        /// <returns></returns>
        public Image GetBackBuffer(Bitmap targetBitmap, Rectangle targetArea)
        {
            CopySurfaceIntoBitmap(m_backBuffer, targetBitmap, targetArea, 0, 0);
            return targetBitmap;
        }

        public Image GetBackBufferRect(Bitmap targetBitmap, Rectangle sourceArea)
        {
            CopySurfaceIntoBitmap(m_backBuffer, sourceArea, targetBitmap);
            return targetBitmap;
        }


        /// <summary>
        ///     Renders a fullscreen quad onto the scene
        /// </summary>
        public void RenderFullscreenQuad()
        {
            // The full-screen overload rebuilds the quad on every call because other overloads
            // overwrite the shared vertex array.
            InitRegionQuad(m_maxTexWidth, m_maxTexHeight);

            // we use a painter's algorithm to render
            // we don't need a vertex delcaration or buffer because it's already set when we use an effect
            m_device.VertexFormat = VertexFormat.Position | VertexFormat.Texture2;

            // Material must be set before any RenderQuad call; a null material throws here.
            Effect temp = m_curMaterial.GetEffect();
            m_curMaterial.ApplyState();

            temp.Begin(FX.None);
            temp.BeginPass(0);

            // The four vertices form a triangle strip in the order top-left, top-right,
            // bottom-left, bottom-right, giving two triangles.
            m_device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, m_quadVertices);

            temp.EndPass();
            temp.End();
        }

        public void RenderQuad(int width, int height)
        {
            InitRegionQuad(width, height);

            // we use a painter's algorithm to render
            // we don't need a vertex delcaration or buffer because it's already set when we use an effect
            m_device.VertexFormat = VertexFormat.Position | VertexFormat.Texture2;

            Effect temp = m_curMaterial.GetEffect();
            m_curMaterial.ApplyState();

            temp.Begin(FX.None);
            temp.BeginPass(0);

            m_device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, m_quadVertices);

            temp.EndPass();
            temp.End();
        }

        public void RenderQuad(Rectangle uvRegion)
        {
            InitRegionQuad(uvRegion);

            // we use a painter's algorithm to render
            // we don't need a vertex delcaration or buffer because it's already set when we use an effect
            m_device.VertexFormat = VertexFormat.Position | VertexFormat.Texture2;

            Effect temp = m_curMaterial.GetEffect();
            m_curMaterial.ApplyState();

            temp.Begin(FX.None);
            temp.BeginPass(0);

            m_device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, m_quadVertices);

            temp.EndPass();
            temp.End();
        }

        public void RenderQuad(float u0, float v0, float u1, float v1)
        {
            InitRegionQuad(u0, v0, u1, v1);

            // we use a painter's algorithm to render
            // we don't need a vertex delcaration or buffer because it's already set when we use an effect
            m_device.VertexFormat = VertexFormat.Position | VertexFormat.Texture2;

            Effect temp = m_curMaterial.GetEffect();
            m_curMaterial.ApplyState();

            temp.Begin(FX.None);
            temp.BeginPass(0);

            m_device.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, m_quadVertices);

            temp.EndPass();
            temp.End();
        }

        /// <summary>
        ///     Tells the graphics card which texture it should next be drawing to.
        /// </summary>
        public void SetTarget(Texture texture)
        {
            // to get a back buffer and depth stencil from a texture, simply get the level 0 surface
            using (var target = texture.GetSurfaceLevel(0))
            {
                // The surface wrapper can be disposed right after binding because the device holds
                // its own reference to the render target.
                m_device.SetRenderTarget(0, target);
            }
            // If we do not clear the new surface before everything starts drawing to it, it 
            // will be left with the depth and stencil values contained in it the last time it was
            // used, and things will not draw properly.  
            m_device.Clear(ClearFlags.Target, Color.Black, 1.0f, 0);
        }

        /// <summary>
        ///     Tells the graphics card to draw to the original render target
        /// </summary>
        public void ResetTarget()
        {
            m_device.SetRenderTarget(0, m_backBuffer);
        }

        /// <summary>
        ///     Copy the given texture directly to the back buffer (stretched 1:1 to fit in the destination)
        /// </summary>
        /// <param name="texture">The texture as surface to copy to the backbuffer.</param>
        /// <param name="jobRect">The destination rectangle.</param>
        public void CopyTextureToScreen(Texture texture, Rectangle jobRect)
        {
            // Source and destination both start at the origin, so the jobRect position is ignored
            // and only its size is used.
            var srcRect = new Rectangle(0, 0, jobRect.Width, jobRect.Height);
            CopyTextureToScreen(texture, srcRect, srcRect);
        }


        public void CopyTextureToScreen(Texture texture, Rectangle srcRect, Rectangle dstRect)
        {
            using (var surface = texture.GetSurfaceLevel(0))
                m_device.StretchRectangle(surface, srcRect, m_backBuffer, dstRect, TextureFilter.Linear);
        }

        /// <summary>
        ///     This function does 2 things: 1) It sets the viewport to the desired location for rendering and 2)
        ///     it copies one texture to another texture using a material.  This can do more complex copies that
        ///     normally can't be achieved with copying a surface to a surface using direct3d somtimes.
        /// </summary>
        /// <param name="texture">The texture to use as a source of the copy</param>
        /// <param name="srcRect">The relevant clipping region on the source to copy</param>
        /// <param name="dstRect">The target position to place the texture on the backbuffer</param>
        public void RenderTextureToScreenWithMaterial(Texture texture, Rectangle srcRect, Rectangle dstRect)
        {
            // Create new Device with adjusted viewport to hint the PS shader that we only want
            // to execute the PS on the pixels we care about.

            Viewport viewer = m_device.Viewport;
            viewer.X = dstRect.X;
            viewer.Y = dstRect.Y;
            viewer.Width = dstRect.Width;
            viewer.Height = dstRect.Height;

            // The viewport is cut to what fits in the back buffer, e.g. X=1800 and width 400 with
            // a 2048 buffer gives width 248.
            viewer.Width = Math.Min(viewer.Width, m_presentParams.BackBufferWidth - dstRect.X);
            viewer.Height = Math.Min(viewer.Height, m_presentParams.BackBufferHeight - dstRect.Y);

            // The viewport is left changed after this call; later drawing still uses dstRect until
            // it is set again.
            m_device.Viewport = viewer;

            SurfaceDescription desc = texture.GetLevelDescription(0);
            // UVs are the source rectangle divided by the texture size, e.g. x 0..640 in a
            // 1024-wide texture gives u 0..0.625.
            float texu0 = (float) srcRect.X/(float) desc.Width;
            float texv0 = (float) srcRect.Y/(float) desc.Height;
            float texu1 = (float) (srcRect.X + srcRect.Width)/(float) desc.Width;
            float texv1 = (float) (srcRect.Y + srcRect.Height)/(float) desc.Height;

            // Assume that the texture is the size we're rendering.
            RenderQuad(texu0, texv0, texu1, texv1);
        }


        #region Copy into/out of Texture

        /// <summary>
        ///     Loads a data buffer into a texture, handling bottom-up data correctly.
        ///     Data will be padded if the data is smaller than the texture.
        /// </summary>
        /// <param name="texture">Texture to load data into.</param>
        /// <param name="data">The data to load.</param>
        /// <param name="srcPitch">The pitch of the source scan line (sizeof(texel) * width).</param>
        /// <param name="height">The source height of the data.</param>
        /// <param name="bottomUp">True if the input data is bottom-up.</param>
        public void CopyDataIntoTexture(Texture texture, byte[] data, int srcPitch, int srcHeight, bool bottomUp)
        {
            // Discard lets the driver hand back fresh memory instead of waiting on the GPU, but
            // the previous contents are not preserved, so every row that matters must be
            // rewritten.
            DataRectangle rect = texture.LockRectangle(0, LockFlags.Discard);
            try
            {
                int dstPitch = rect.Pitch;

                int texHeight = texture.GetLevelDescription(0).Height;

                int dstByteSize = dstPitch*texHeight;
                int i;
                if (!bottomUp)
                {
                    // The single bulk write is only valid when pitches match and the data exactly
                    // fills the locked level; otherwise rows are copied one by one at the
                    // destination pitch.
                    if (dstPitch == srcPitch && dstByteSize == data.Length)
                    {
                        rect.Data.Write(data, 0, data.Length);
                    }
                    else
                    {
                        // Clamping to the smaller height and pitch keeps both the source read and
                        // the texture write in range; texture bytes past the copied pitch are left
                        // as they were.
                        int height = Math.Min(texHeight, srcHeight);
                        int pitch = Math.Min(srcPitch, dstPitch);

                        for (i = 0; i < height; i++)
                        {
                            rect.Data.Seek(i*dstPitch, SeekOrigin.Begin);
                            rect.Data.Write(data, i*srcPitch, pitch);
                        }
                    }
                }
                else
                {
                    int height = Math.Min(texHeight, srcHeight);
                    int pitch = Math.Min(srcPitch, dstPitch);

                    for (i = 0; i < height; i++)
                    {
                        // Bottom-up rows are written from the last texture row upward, so source
                        // row 0 lands at texture row texHeight-1; if srcHeight is smaller, the top
                        // rows of the texture are left unwritten.
                        rect.Data.Seek((texHeight - 1 - i)*dstPitch, SeekOrigin.Begin);
                        rect.Data.Write(data, i*srcPitch, pitch);
                    }
                }
            }
            finally
            {
                texture.UnlockRectangle(0);
            }
        }


        /// <summary>
        ///     Copy the bytes data into the rectangle region of the texture.  The imageWidth and height describe the
        ///     size of the data buffer as it exists which will be copied into the texture.
        /// </summary>
        /// <param name="texture">The texture to modify</param>
        /// <param name="data">The source data buffer</param>
        /// <param name="imageWidth">The width of the source data buffer in pixels</param>
        /// <param name="imageHeight">The height of the source data buffer in pixels</param>
        /// <param name="pixelSize">Size of one pixel requiring 'imageWidth' of bytes to represent a row</param>
        /// <param name="flipY">Flip the bitmap about the vertical axis (bottom will be at top)</param>
        /// <param name="bitmapArea">The area of the source to copy into the texture.  You can copy less than the entire bitma.</param>
        /// <returns>The texture modified</returns>
        public Texture CopyDataIntoTexture(Texture texture, byte[] data, int imageWidth, int imageHeight,
            int pixelSize, bool flipY, Rectangle bitmapArea)
        {
            Rectangle r = bitmapArea;
            // The lock rectangle keeps the area's size but starts at the texture origin, so the
            // selected part of the source always lands in the top-left corner of the texture.
            r.X = 0;
            r.Y = 0;
            DataRectangle d = texture.LockRectangle(0, r, LockFlags.None);

            try
            {
                if (!flipY)
                {
                    for (int y = 0; y < bitmapArea.Height; y++)
                    {
                        d.Data.Seek(y*d.Pitch, SeekOrigin.Begin);
                        // Source offset is (row * imageWidth + column) * pixelSize, e.g. area
                        // (10,20) in a 640-wide 4-byte image starts at (20*640+10)*4 = 51240
                        // bytes.
                        d.Data.Write(data, (bitmapArea.Y + y)*imageWidth*pixelSize + bitmapArea.X*pixelSize,
                            bitmapArea.Width*pixelSize);
                    }
                }
                else
                {
                    for (int y = 0; y < bitmapArea.Height; y++)
                    {
                        // With flipY, the first source row goes to the last row of the locked
                        // area, turning the copied block upside down inside that area only.
                        d.Data.Seek((bitmapArea.Height - 1 - y)*d.Pitch, SeekOrigin.Begin);
                        d.Data.Write(data, (bitmapArea.Y + y)*imageWidth*pixelSize + bitmapArea.X*pixelSize,
                            bitmapArea.Width*pixelSize);
                    }
                }
            }
            finally
            {
                texture.UnlockRectangle(0);
            }

            return texture;
        }


        /// <summary>
        ///     Copies the bitmap area into the texture.  The texture is modified by this operation and is returned
        /// </summary>
        public Texture CopyBitmapIntoTexture(Bitmap bitmap, Rectangle bitmapArea, Texture texture)
        {
            System.Drawing.Imaging.BitmapData bd = null;
            DataRectangle d = null;

            try
            {
                bd = bitmap.LockBits(bitmapArea, System.Drawing.Imaging.ImageLockMode.ReadOnly,
                    System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                d = texture.LockRectangle(0, LockFlags.None);
            }
            catch (OutOfMemoryException) // got this in testing, perhaps GDI is our bottleneck; fail gracefully.
            {
                // clean up before returning - this is important
                if (d != null)
                {
                    texture.UnlockRectangle(0);
                    d.Data.Dispose();
                    d = null;
                }
                if (bd != null)
                {
                    bitmap.UnlockBits(bd);
                    bd = null;
                }
                return texture;
            }


            // memcpy through quickly
            // we do not check locks as we're not manipulating the contents of anything, we're just copying
            // some memory pointer to another.  We can do this because we have a lock and the surface will
            // not move!
            try
            {
                // Source rows are assumed to be 4 bytes per pixel because the bitmap is locked as
                // Format32bppArgb regardless of its own format.
                Int32 srcPitch = bitmapArea.Width*4;
                Int32 dstPitch = d.Pitch;

                int texHeight = texture.GetLevelDescription(0).Height;

                // Copying only min(srcPitch, dstPitch) bytes per row and min(texHeight, rows)
                // lines keeps writes inside both locked buffers when the texture and area differ
                // in size.
                Int32 pitch = Math.Min(srcPitch, dstPitch);
                int nlines = Math.Min(texHeight, bitmapArea.Height);

                for (int i = 0; i < nlines; i++)
                {
                    // The bitmap lock covers only bitmapArea, so Scan0 already points at its
                    // top-left pixel and rows are tightly packed at Width*4 bytes; the
                    // arithmetic is 64-bit so pointers are not cut in a 64-bit process.
                    IntPtr src = new IntPtr(bd.Scan0.ToInt64() + (i*srcPitch));
                    IntPtr dst = new IntPtr(d.Data.DataPointer.ToInt64() + (i*dstPitch));

                    MoveMemory(dst, src, pitch);
                }
            }
            finally
            {
                if (d != null)
                {
                    texture.UnlockRectangle(0);
                    d.Data.Dispose();
                    d = null;
                }

                if (bd != null)
                {
                    bitmap.UnlockBits(bd);
                    bd = null;
                }
            }

            return texture;
        }

        private Texture CopyBitmapIntoTextureChunked(Bitmap bitmap, Rectangle bitmapArea, Texture texture)
        {
            // I found that for performance reasons, it can be better to break up the work of copying large textures into chunks
            // if possible.  

            int stepsize = Math.Min(256, bitmapArea.Width/2);
            // Chunks are square tiles of at most 256 pixels, or half the area width if smaller; a
            // width of 0 or 1 makes the step 0 and the loop never advances.
            for (int row = bitmapArea.Top; row < bitmapArea.Bottom; row += stepsize)
            {
                int rowsize = Math.Min(stepsize, bitmapArea.Bottom - row);

                for (int col = bitmapArea.Left; col < bitmapArea.Right; col += stepsize)
                {
                    int colsize = Math.Min(stepsize, bitmapArea.Right - col);

                    Rectangle ba = new Rectangle(col, row, colsize, rowsize);
                    // Each tile is locked and copied at the texture origin, so the tiles overwrite
                    // each other rather than being placed side by side.
                    CopyBitmapIntoTexture(bitmap, ba, texture);
                }
            }

            return texture;
        }


        /// <summary>
        ///     Actually pulls the backbuffer across into a system memory surface, then converts that to bitmap for future
        ///     processing.
        /// </summary>
        public Bitmap CopySurfaceIntoBitmap(Surface surface, Bitmap bitmap, Rectangle bitmapRegion,
            int textureOffsetX, int textureOffsetY)
        {
            // The system surface must match the source size and format for GetRenderTargetData,
            // which only reads from render targets.
            Surface sysSurf = m_textureCache.GetSystemSurface(surface.Description.Width, surface.Description.Height);
            m_device.GetRenderTargetData(surface, sysSurf);

            DataRectangle dataRect = sysSurf.LockRectangle(LockFlags.ReadOnly);
            IntPtr p = dataRect.Data.DataPointer;
            Int64 src = p.ToInt64();

            // Apply the update region if the source is coming from a texture which under D3D has to be powers of 2
            src += textureOffsetX*4;

            // Lock the entire bitmap contents and write at the region: Mono's libgdiplus also
            // copies a locked sub-rectangle's rows to the bitmap's origin.
            System.Drawing.Imaging.BitmapData bd = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            Int64 dst = bd.Scan0.ToInt64() + bitmapRegion.Y*bd.Stride + bitmapRegion.X*4;

            // Copy the bytes from graphics card to the bitmap
            try
            {
                Int32 len = bitmapRegion.Width*4;
                for (int i = 0; i < bitmapRegion.Height; i++)
                {
                    // Each source row is offset by textureOffsetY rows of the surface pitch and
                    // textureOffsetX*4 bytes, so a region inside a larger surface is read, e.g.
                    // offset (10,5) with pitch 8192 starts 5*8192+40 bytes in.
                    IntPtr s = new IntPtr(src + ((i + textureOffsetY)*dataRect.Pitch));
                    IntPtr d = new IntPtr(dst + (i*bd.Stride));

                    MoveMemory(d, s, len);
                }
            }
            finally
            {
                if (dataRect != null)
                {
                    sysSurf.UnlockRectangle();
                    dataRect.Data.Dispose();
                    dataRect = null;
                }

                if (bd != null)
                    bitmap.UnlockBits(bd);
            }

            // The surface goes back to the cache only after it is unlocked; on an exception in the
            // copy it is not returned.
            m_textureCache.ReleaseSystemSurface(ref sysSurf);

            return bitmap;
        }


        /// <summary>
        ///     Actually pulls the surface data across into a system memory surface, then converts that to bitmap for future
        ///     processing.
        /// </summary>
        public Bitmap CopySurfaceIntoBitmap(Surface surface, Rectangle surfaceRegion, Bitmap bitmap)
        {
            Surface sysSurf = m_textureCache.GetSystemSurface(surface.Description.Width, surface.Description.Height);
            m_device.GetRenderTargetData(surface, sysSurf);

            // Locking only surfaceRegion makes the data pointer start at that region, so rows are
            // read from offset 0.
            DataRectangle dataRect = sysSurf.LockRectangle(surfaceRegion, LockFlags.ReadOnly);
            IntPtr p = dataRect.Data.DataPointer;
            Int64 src = p.ToInt64();

            Rectangle r = new Rectangle(0, 0, surfaceRegion.Width, surfaceRegion.Height);
            System.Drawing.Imaging.BitmapData bd = bitmap.LockBits(r, System.Drawing.Imaging.ImageLockMode.WriteOnly,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            Int64 dst = bd.Scan0.ToInt64();

            // Copy the bytes from graphics card to the bitmap
            try
            {
                Int32 len = surfaceRegion.Width*4;
                for (int i = 0; i < surfaceRegion.Height; i++)
                {
                    IntPtr s = new IntPtr(src + (i*dataRect.Pitch));
                    IntPtr d = new IntPtr(dst + (i*bd.Stride));

                    MoveMemory(d, s, len);
                }
            }
            finally
            {
                sysSurf.UnlockRectangle();
                bitmap.UnlockBits(bd);

                dataRect.Data.Dispose();
            }

            m_textureCache.ReleaseSystemSurface(ref sysSurf);

            return bitmap;
        }

        /// <summary>
        ///     Pulls the texture across into a system memory surface and copies it into the array, 4 bytes a
        ///     pixel with rows packed.  Returns false when the array cannot hold the whole texture.
        /// </summary>
        public bool CopyTextureIntoArray(Texture texture, byte[] data)
        {
            using (Surface surface = texture.GetSurfaceLevel(0))
            {
                int width = surface.Description.Width;
                int height = surface.Description.Height;
                if (data == null || data.Length < width*height*4)
                    return false;

                Surface sysSurf = m_textureCache.GetSystemSurface(width, height);
                m_device.GetRenderTargetData(surface, sysSurf);

                DataRectangle dataRect = sysSurf.LockRectangle(LockFlags.ReadOnly);
                try
                {
                    for (int i = 0; i < height; i++)
                    {
                        dataRect.Data.Seek(i*dataRect.Pitch, SeekOrigin.Begin);
                        dataRect.Data.Read(data, i*width*4, width*4);
                    }
                }
                finally
                {
                    sysSurf.UnlockRectangle();
                    dataRect.Data.Dispose();
                }

                m_textureCache.ReleaseSystemSurface(ref sysSurf);
            }
            return true;
        }

        #endregion


        /// <summary>
        ///     Loads and/or Reloads all graphics content both unmanaged and managed
        /// </summary>
        private void LoadGraphicsContent(bool loadAllContent)
        {
            // create render targets
            m_backBuffer = m_device.GetRenderTarget(0);

            // The system memory surface is sized to the max back buffer and uses the back buffer's
            // format so it can receive its data.
            m_systemMemorySurface = Surface.CreateOffscreenPlain(m_device, m_maxBBWidth, m_maxBBHeight,
                m_backBuffer.Description.Format, Pool.SystemMemory);

            // Render States
            m_device.SetRenderState(RenderState.ZEnable, false);
            m_device.SetRenderState(RenderState.ZWriteEnable, false);
            m_device.SetRenderState(RenderState.AlphaBlendEnable, false);
            m_device.SetRenderState<Cull>(RenderState.CullMode, Cull.None);
        }

        /// <summary>
        ///     Unloads all graphics content both unmanaged and managed
        /// </summary>
        private void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (m_systemMemorySurface != null)
            {
                m_systemMemorySurface.Dispose();
                m_systemMemorySurface = null;
            }
            if (m_backBuffer != null)
            {
                m_backBuffer.Dispose();
                m_backBuffer = null;
            }
        }

        private Effect LoadFromResource(string filename)
        {
            string fn = Path.GetFileNameWithoutExtension(filename);

            // check ourself first
            byte[] compiledEffect1 = (byte[])Properties.Resources.ResourceManager.GetObject(fn);
            if (compiledEffect1 != null)
                return Effect.FromStream(m_device, new MemoryStream(compiledEffect1), null, null, string.Empty,
                    ShaderFlags.None);

            // check the other project in the solution
            System.Reflection.Assembly testAssemblyB = System.Reflection.Assembly.Load("RenderHeads.GPUImage.ChromaKey");
            var resManB = new System.Resources.ResourceManager("RenderHeads.GPUImage.ChromaKey.Properties.Resources",
                testAssemblyB);
            byte[] compiledEffect2 = (byte[])resManB.GetObject(fn);
            if (compiledEffect2 != null)
                return Effect.FromStream(m_device, new MemoryStream(compiledEffect2), null, null, string.Empty,
                    ShaderFlags.None);

            return null;
        }

        /// <summary>
        ///     Creates a full screen quad
        /// </summary>
        private void InitRegionQuad(int width, int height)
        {
            var topLeft = new Vector2(-1.0f, 1.0f);
            var bottomRight = new Vector2(1, -1);

            // Texture coordinates are the fraction of the max texture size, clamped to 0..1, e.g.
            // 1024 of 2048 gives 0.5.
            float texRight = (float) width/(float) m_maxTexWidth;
            float texBottom = (float) height/(float) m_maxTexHeight;
            texRight = Math.Max(0.0f, Math.Min(texRight, 1.0f));
            texBottom = Math.Max(0.0f, Math.Min(texBottom, 1.0f));

            m_quadVertices[0].X = topLeft.X;
            m_quadVertices[0].Y = topLeft.Y;
            m_quadVertices[0].Z = 0.0f;
            m_quadVertices[0].Tu = 0.0f;
            m_quadVertices[0].Tv = 0.0f;
            m_quadVertices[0].Tu2 = 0.0f;
            m_quadVertices[0].Tv2 = 0.0f;

            m_quadVertices[1].X = bottomRight.X;
            m_quadVertices[1].Y = topLeft.Y;
            m_quadVertices[1].Z = 0.0f;
            m_quadVertices[1].Tu = texRight;
            m_quadVertices[1].Tv = 0.0f;
            m_quadVertices[1].Tu2 = texRight;
            m_quadVertices[1].Tv2 = 0.0f;

            m_quadVertices[2].X = topLeft.X;
            m_quadVertices[2].Y = bottomRight.Y;
            m_quadVertices[2].Z = 0.0f;
            m_quadVertices[2].Tu = 0.0f;
            m_quadVertices[2].Tv = texBottom;
            m_quadVertices[2].Tu2 = 0.0f;
            m_quadVertices[2].Tv2 = texBottom;

            m_quadVertices[3].X = bottomRight.X;
            m_quadVertices[3].Y = bottomRight.Y;
            m_quadVertices[3].Z = 0.0f;
            m_quadVertices[3].Tu = texRight;
            m_quadVertices[3].Tv = texBottom;
            m_quadVertices[3].Tu2 = texRight;
            m_quadVertices[3].Tv2 = texBottom;
        }

        private void InitRegionQuad(float u0, float v0, float u1, float v1)
        {
            var topLeft = new Vector2(-1.0f, 1.0f);
            var bottomRight = new Vector2(1, -1);


            // Both UV ranges are clamped to 0..1; the second set always spans the full 0..1 quad.
            u0 = Math.Max(0.0f, Math.Min(u0, 1.0f));
            v0 = Math.Max(0.0f, Math.Min(v0, 1.0f));
            u1 = Math.Max(0.0f, Math.Min(u1, 1.0f));
            v1 = Math.Max(0.0f, Math.Min(v1, 1.0f));

            m_quadVertices[0].X = topLeft.X;
            m_quadVertices[0].Y = topLeft.Y;
            m_quadVertices[0].Z = 0.0f;
            m_quadVertices[0].Tu = u0;
            m_quadVertices[0].Tv = v0;
            m_quadVertices[0].Tu2 = 0.0f;
            m_quadVertices[0].Tv2 = 0.0f;

            m_quadVertices[1].X = bottomRight.X;
            m_quadVertices[1].Y = topLeft.Y;
            m_quadVertices[1].Z = 0.0f;
            m_quadVertices[1].Tu = u1;
            m_quadVertices[1].Tv = v0;
            m_quadVertices[1].Tu2 = 1.0f;
            m_quadVertices[1].Tv2 = 0.0f;

            m_quadVertices[2].X = topLeft.X;
            m_quadVertices[2].Y = bottomRight.Y;
            m_quadVertices[2].Z = 0.0f;
            m_quadVertices[2].Tu = u0;
            m_quadVertices[2].Tv = v1;
            m_quadVertices[2].Tu2 = 0.0f;
            m_quadVertices[2].Tv2 = 1.0f;

            m_quadVertices[3].X = bottomRight.X;
            m_quadVertices[3].Y = bottomRight.Y;
            m_quadVertices[3].Z = 0.0f;
            m_quadVertices[3].Tu = u1;
            m_quadVertices[3].Tv = v1;
            m_quadVertices[3].Tu2 = 1.0f;
            m_quadVertices[3].Tv2 = 1.0f;
        }

        private void InitRegionQuad(Rectangle region)
        {
            var topLeft = new Vector2(-1, 1);
            var bottomRight = new Vector2(1, -1);

            float maxWidth = (float) region.Width/(float) m_maxTexWidth;
            float maxHeight = (float) region.Height/(float) m_maxTexHeight;

            maxWidth = Math.Max(0.0f, Math.Min(maxWidth, 1.0f));
            maxHeight = Math.Max(0.0f, Math.Min(maxHeight, 1.0f));

            m_quadVertices[0].X = topLeft.X;
            m_quadVertices[0].Y = topLeft.Y;
            m_quadVertices[0].Z = 0.0f;
            m_quadVertices[0].Tu = 0.0f;
            m_quadVertices[0].Tv = 0.0f;
            // The second coordinate set carries pixel positions of the region rather than
            // normalized values, e.g. region X=100, Width=200 gives 100..300.
            m_quadVertices[0].Tu2 = region.X;
            m_quadVertices[0].Tv2 = region.Y;

            m_quadVertices[1].X = bottomRight.X;
            m_quadVertices[1].Y = topLeft.Y;
            m_quadVertices[1].Z = 0.0f;
            m_quadVertices[1].Tu = maxWidth;
            m_quadVertices[1].Tv = 0.0f;
            m_quadVertices[1].Tu2 = region.X + region.Width;
            m_quadVertices[1].Tv2 = region.Y;

            m_quadVertices[2].X = topLeft.X;
            m_quadVertices[2].Y = bottomRight.Y;
            m_quadVertices[2].Z = 0.0f;
            m_quadVertices[2].Tu = 0.0f;
            m_quadVertices[2].Tv = maxHeight;
            m_quadVertices[2].Tu2 = region.X;
            m_quadVertices[2].Tv2 = region.Y + region.Height;

            m_quadVertices[3].X = bottomRight.X;
            m_quadVertices[3].Y = bottomRight.Y;
            m_quadVertices[3].Z = 0.0f;
            m_quadVertices[3].Tu = maxWidth;
            m_quadVertices[3].Tv = maxHeight;
            m_quadVertices[3].Tu2 = region.X + region.Width;
            m_quadVertices[3].Tv2 = region.Y + region.Height;
        }
    }
}
