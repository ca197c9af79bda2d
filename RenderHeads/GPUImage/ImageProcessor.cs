/*
 * Drives GPU image processing through RenderContext. Initialise chooses a Direct3D 9 device and
 * builds the YCbCr-to-RGB converter and the preview layer. Start creates an ImageProcessTask from
 * the image size, format and maximum tile size, and every later step walks its Tiles.
 * UpdateImageData uploads pixels into each tile's texture and caches the source. Process runs each
 * tile through a temporary FilterChain and either draws it into the preview back buffer or copies
 * it into the task's output bitmap. Before that, TryRecoverLostDevice checks the device and, when
 * it can be reset, rebuilds content and re-uploads the cached source. Start needs Initialise, and
 * uploads need Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Windows.Forms;
using SlimDX;
using SlimDX.Direct3D9;
using System.Diagnostics;

namespace RenderHeads.GPUImage
{
    public class ImageProcessor
    {
        /// <summary>
        /// Seconds measured with Stopwatch: upload time is overwritten on each upload, while
        /// process and download times are reset by each Process and summed over its tiles.
        /// </summary>
        private float m_uploadTime;
        private float m_processTime;
        private float m_downloadTime;
        private PreviewRender m_preview;
        /// <summary>
        /// Maximum tile size; Initialise seeds it, and FindBestDevice may change it by reference
        /// before it is handed to each new task.
        /// </summary>
        private int m_maxTileWidth;
        private int m_maxTileHeight;

        /// <summary>
        /// RGBA32 uploads at 4 bytes per pixel and skips conversion; each packed 4:2:2 YCbCr format
        /// uploads at 2 bytes per pixel and is converted to RGB inside FilterChain.
        /// </summary>
        public enum SourceFormat
        {
            RGBA32,
            YCbCr_YUV2_422,     // Xbox 360's YUY2
            YCbCr_YUV2_HD_422,  // Xbox 360's YUY2 HD mode (variable byte packing)
            YCbCr_UYVY_422,     // Other PC Equipment
            YCbCr_HDYC_422      // AJA FS1
        };

        public enum PreviewBackgroundType
        {
            Transparent,
            Checker,
            Black,
            Grey,
            White,
            Red,
            Yellow,
            Green,
            Cyan,
            Blue,
            Magenta
        };
        
        /// <summary>
        /// Forwards to the preview, so it needs Initialise first.
        /// </summary>
        public bool SmoothPreview
        {
            get { return m_preview.Smooth; }
            set { m_preview.Smooth = value; }
        }

        public PreviewBackgroundType PreviewBackground
        {
            get { return m_backgroundType; }
            // Checker switches the preview to its texture background; every other value sets a
            // solid colour, with Transparent as zero alpha. Green is (0,255,0), brighter than
            // Color.Green's (0,128,0). The stored value also steers Process, where Transparent
            // means opaque drawing with the black back flag set.
            set
            {
                switch (value)
                {
                    case PreviewBackgroundType.Transparent:
                        m_preview.SetBackgroundColor(Color.FromArgb(0, 0, 0, 0));
                        break;
                    case PreviewBackgroundType.Checker:
                        m_preview.BackgroundMode = PreviewRender.BackgroundModeType.Texture;
                        break;
                    case PreviewBackgroundType.Black:
                        m_preview.SetBackgroundColor(Color.Black);
                        break;
                    case PreviewBackgroundType.Grey:
                        m_preview.SetBackgroundColor(Color.Gray);
                        break;
                    case PreviewBackgroundType.White:
                        m_preview.SetBackgroundColor(Color.White);
                        break;
                    case PreviewBackgroundType.Red:
                        m_preview.SetBackgroundColor(Color.Red);
                        break;
                    case PreviewBackgroundType.Yellow:
                        m_preview.SetBackgroundColor(Color.Yellow);
                        break;
                    case PreviewBackgroundType.Green:
                        m_preview.SetBackgroundColor(Color.FromArgb(0, 255, 0));
                        break;
                    case PreviewBackgroundType.Cyan:
                        m_preview.SetBackgroundColor(Color.Cyan);
                        break;
                    case PreviewBackgroundType.Blue:
                        m_preview.SetBackgroundColor(Color.FromArgb(0, 0, 255));
                        break;
                    case PreviewBackgroundType.Magenta:
                        m_preview.SetBackgroundColor(Color.Magenta);
                        break;
                }
                m_backgroundType = value;
            }
        }

        public int MaxTileWidth
        {
            get { return m_maxTileWidth; }
        }

        public int MaxTileHeight
        {
            get { return m_maxTileHeight; }
        }

        public FilterList Filters
        {
            get { return m_chain; }
        }
        /// <summary>
        /// The user's filter list, applied in order to each tile unless PassThrough is set.
        /// </summary>
        FilterList m_chain = new FilterList();
        PreviewBackgroundType m_backgroundType = PreviewBackgroundType.Checker;
        public RenderContext Renderer
        {
            get { return m_mdx; }
        }

        /// <summary>
        /// Tile count of the current task, 0 before Start or after Close.
        /// </summary>
        public int JobCount
        {
            get { return m_task != null ? m_task.Tiles.Count : 0; }
        }

        public float UploadTime
        {
            get { return m_uploadTime; }
        }

        public float DownloadTime
        {
            get { return m_downloadTime; }
        }

        public float ProcessTime
        {
            get { return m_processTime; }
        }

        /// <summary>
        /// When set, Process hands no filter list to the chain, so tiles only get format
        /// conversion, and the preview is drawn without transparency.
        /// </summary>
        public bool PassThrough
        {
            get { return m_isPassThrough; }
            set { m_isPassThrough = value; }
        }
        bool m_isPassThrough;

        RenderContext m_mdx;
        /// <summary>
        /// Only builds the render context; no device exists until Initialise.
        /// </summary>
        public ImageProcessor()
        {
            m_mdx = new RenderContext();
        }

        // Simple lookup
        public void GetMaxImageSize(out int maxWidth, out int maxHeight)
        {
            m_mdx.GetMaxTextureSize(out maxWidth, out maxHeight);
        }

        /// <summary>
        /// Overloads without sizes take the maximum texture size reported by the render context as
        /// the tile limit; those without a warnings list pass a local list the caller never sees,
        /// and all but one pass a null parent window.
        /// </summary>
        public void Initialise()
        {
            int maxTileWidth, maxTileHeight;
            GetMaxImageSize(out maxTileWidth, out maxTileHeight);
            List<string> warnings = new List<string>();
            Initialise(false, maxTileWidth, maxTileHeight, null, ref warnings);
        }

        public void Initialise(bool forceSoftwareRender)
        {
            int maxTileWidth, maxTileHeight;
            GetMaxImageSize(out maxTileWidth, out maxTileHeight);
            List<string> warnings = new List<string>();
            Initialise(forceSoftwareRender, maxTileWidth, maxTileHeight, null, ref warnings);
        }

        public void Initialise(bool forceSoftwareRender, int maxImageWidth, int maxImageHeight)
        {
            List<string> warnings = new List<string>();
            Initialise(forceSoftwareRender, maxImageWidth, maxImageHeight, null, ref warnings);
        }

        public void Initialise(Control parentWindow, bool forceSoftwareRender, ref List<string> warnings)
        {
            int maxTileWidth, maxTileHeight;
            GetMaxImageSize(out maxTileWidth, out maxTileHeight);
            Initialise(forceSoftwareRender, maxTileWidth, maxTileHeight, parentWindow, ref warnings);
        }

        /// <summary>
        /// Destroy first releases content from any earlier initialisation.
        /// LoadGraphicsContent(true) runs while m_preview is still null, so it only builds the
        /// YCbCr converter; the preview is created afterwards. Throws when FindBestDevice reports
        /// no usable adapter.
        /// </summary>
        public void Initialise(bool forceSoftwareRender, int maxTileWidth, int maxTileHeight, Control parentWindow, ref List<string> warnings)
        {
            Destroy();

            // Create device on the best hardware or software adapter and mode
            m_maxTileWidth = maxTileWidth;
            m_maxTileHeight = maxTileHeight;
            if (!m_mdx.FindBestDevice(forceSoftwareRender, ref warnings, ref m_maxTileWidth, ref m_maxTileHeight))
            {
                throw new Exception("No hardware or software graphics acceleration found.");
            }

            m_mdx.Create(parentWindow);
            LoadGraphicsContent(true);

            // Create the preview rendering layer
            m_preview = new PreviewRender();
            m_preview.Initialise(m_mdx);
        }

        /// <summary>
        /// Releases everything except the render context: all content, the preview, the filter list
        /// when it holds filters, and the task. Deinitialise also destroys the context, after which
        /// Process returns false.
        /// </summary>
        private void Destroy()
        {
            UnloadGraphicsContent(true);
            // The preview's content is gone now; Initialise makes a new preview.
            m_preview = null;
            
            if (m_chain != null && m_chain.Count > 0)
                m_chain.Dispose();
            
            if (m_task != null)
            {
                m_task.Dispose();
                m_task = null;
            }
        }

        public void Deinitialise()
        {
            Destroy();
            if (m_mdx != null)
            {
                m_mdx.Destroy();
                m_mdx = null;
            }
        }

        /// <summary>
        /// Drops only the current task; device, filters and preview stay usable. Start calls this
        /// before building a new task.
        /// </summary>
        public void Close()
        {
            if (m_task != null)
            {
                m_task.Dispose();
                m_task = null;
            }
        }

        /// <summary>
        /// The current job; null before Start and after Close or Destroy.
        /// </summary>
        ImageProcessTask m_task;
        /// <summary>
        /// Needs Initialise first, since it uses the preview and the tile limits; the preview is
        /// resized to the new task's dimensions.
        /// </summary>
        public void Start(int width, int height, SourceFormat format, bool isTopDown)
        {
            Close();

            m_task = new ImageProcessTask(width, height, format, isTopDown, m_maxTileWidth, m_maxTileHeight, Renderer.TextureCache);

            m_preview.SetNewImage(m_task.ImageWidth, m_task.ImageHeight);
        }

        /// <summary>
        /// Null input, or a length other than width × height × bytes per pixel, is ignored without
        /// error; e.g. a 1920×1080 UYVY frame must be exactly 4,147,200 bytes. Needs Start first
        /// because m_task is used directly.
        /// </summary>
        public void UpdateImageData(byte[] inputImage)
        {
            if (inputImage == null)
                return;

            bool isTopDown = m_task.IsTopDown;
            int bytesPerPixel = 0;
            switch (m_task.ImageFormat)
            {
                case SourceFormat.RGBA32:
                    {
                        bytesPerPixel = 4;
                        break;
                    }
                case SourceFormat.YCbCr_YUV2_422:
                case SourceFormat.YCbCr_YUV2_HD_422:
                case SourceFormat.YCbCr_UYVY_422:
                case SourceFormat.YCbCr_HDYC_422:
                    {
                        bytesPerPixel = 2;
                        break;
                    }
            }

            if (m_task.ImageWidth * m_task.ImageHeight * bytesPerPixel != inputImage.Length)
                return;

            Stopwatch sw = Stopwatch.StartNew();
           
            //  Cache the source data in case of any loss of device
            m_task.InputImageData = inputImage;

            // Each tile requires its own texture
            foreach (ImageProcessTile tile in m_task.Tiles)
            {
                // Each tile copies its Region out of the full image, and the inverse of IsTopDown
                // is passed to the copy.
                m_mdx.CopyDataIntoTexture(tile.Texture, m_task.InputImageData, m_task.ImageWidth, m_task.ImageHeight, bytesPerPixel, !isTopDown, tile.Region);
            }
            m_uploadTime = (float)sw.Elapsed.TotalSeconds;
        }

        /// <summary>
        /// Images whose size differs from the task's are ignored. Otherwise the image is stored for
        /// device-loss recovery and copied into every tile's texture.
        /// </summary>
        public void UpdateImageData(Image inputImage)
        {
            if (inputImage == null)
                return;

            if (m_task.ImageWidth != inputImage.Width || m_task.ImageHeight != inputImage.Height)
                return;

            Stopwatch sw = Stopwatch.StartNew();

            //  Cache the source data in case of any loss of device
            m_task.InputImageBitmap = inputImage;

            // Each tile requires its own texture
            foreach (ImageProcessTile tile in m_task.Tiles)
            {
                m_mdx.CopyBitmapIntoTexture((Bitmap)m_task.InputImageBitmap, tile.Region, tile.Texture);
            }
            m_uploadTime = (float)sw.Elapsed.TotalSeconds;
        }

        public void UpdatePreview()
        {
            Process(true, IntPtr.Zero);
        }

        /// <summary>
        /// A zero handle behaves like UpdatePreview. Otherwise the handle must map to a WinForms
        /// Control. That control's client area replaces the context's client rectangle only for
        /// this render and present, and the override is cleared afterwards.
        /// </summary>
        public void DisplayPreviewTo(IntPtr windowHandle)
        {
            if (windowHandle != IntPtr.Zero)
            {
                m_mdx.OverrideClientRect = Control.FromHandle(windowHandle).ClientRectangle;
            }
            Process(true, windowHandle);
            m_mdx.OverrideClientRect = null;
        }

        public IntPtr GetD3DSurfacePointer()
        {
            return m_mdx.BackBufferPointer;
        }

        /// <summary>
        /// Reads part of the freshly rendered back buffer into a 32-bit ARGB bitmap; previewArea is
        /// given in client-area coordinates.
        /// </summary>
        public Image GetPreviewImage(Rectangle previewArea)
        {
            // Render a new preview to the backbuffer
            Process(true, IntPtr.Zero);

            // Scale the requested region based on the difference between the back-buffer size
            // and the requested client rectangle
            Rectangle clientRect = m_mdx.ClientRect;
            clientRect.Width = Math.Min(clientRect.Width, m_mdx.BackBufferRect.Width);
            clientRect.Height = Math.Min(clientRect.Height, m_mdx.BackBufferRect.Height);
            // Maps client coordinates onto a smaller back buffer; e.g. a 1600×900 client over a
            // 1280×720 buffer scales by 0.8, turning (100,50,400,200) into (80,40,320,160). Width
            // and height stay at least 1.
            float scaleX = (float)clientRect.Width / (float)m_mdx.ClientRect.Width;
            float scaleY = (float)clientRect.Height / (float)m_mdx.ClientRect.Height;
            previewArea.X = (int)(previewArea.X * scaleX);
            previewArea.Y = (int)(previewArea.Y * scaleY);
            previewArea.Width = Math.Max(1, (int)(previewArea.Width * scaleX));
            previewArea.Height = Math.Max(1, (int)(previewArea.Height * scaleY));

            // Constrain it to within the back-buffer limits
            previewArea.X = Math.Max(0, Math.Min(m_mdx.BackBufferRect.Width-1, previewArea.X));
            // Clamping keeps the origin inside the buffer and the size within the space left to
            // its right and bottom edges.
            previewArea.Y = Math.Max(0, Math.Min(m_mdx.BackBufferRect.Height-1, previewArea.Y));
            previewArea.Width = Math.Max(0, Math.Min(m_mdx.BackBufferRect.Width - previewArea.X, previewArea.Width));
            previewArea.Height = Math.Max(0, Math.Min(m_mdx.BackBufferRect.Height - previewArea.Y, previewArea.Height));

            // Ask for the region
            Bitmap image = new Bitmap(previewArea.Width, previewArea.Height, PixelFormat.Format32bppArgb);
            if (previewArea.Width > 0 && previewArea.Height > 0)
                m_mdx.GetBackBufferRect(image, previewArea);
            return image;
        }

        /// <summary>
        /// Returns null when no task exists or Process fails, e.g. after Deinitialise or while the
        /// device is still lost. Otherwise returns the task's output bitmap, which Process fills
        /// only when it is non-null.
        /// </summary>
        public Image GetFinalImage()
        {
            if (m_task == null)
                return null;
            if (!Process(false, IntPtr.Zero))
                return null;
            return m_task.OutputBitmap;
        }

        /// <summary>
        /// Returns true when the device is usable. A failing device is tested again and only reset
        /// when it reports DeviceNotReset; any other failure returns false so callers skip
        /// rendering.
        /// </summary>
        private bool TryRecoverLostDevice()
        {
            Result r = m_mdx.GraphicsDevice.TestCooperativeLevel();

            // If the device was lost, do not render until we get it back.
            if(r.IsFailure)
            {
                // If the device is lost and cannot be reset yet, just ignore it
                Result r2 = m_mdx.GraphicsDevice.TestCooperativeLevel();
                // Order matters here. Pool-dependent content is unloaded before ResetDevice, then
                // the task rebuilds its resources and the cached source is re-uploaded, bitmap
                // first, else raw bytes through UpdateImageData, which also refreshes UploadTime.
                // Content is then reloaded, and a final test decides whether rendering may
                // continue.
                if (r2.Code == ResultCode.DeviceNotReset.Code)
                {
                    // Check if the device is ready to be reset
                    UnloadGraphicsContent(false);
                    m_mdx.ResetDevice();
                    if (m_task != null)
                    {
                        m_task.OnDeviceReset();

                        // Reupload cached source image
                        if (m_task.InputImageBitmap != null)
                        {
                            foreach (ImageProcessTile tile in m_task.Tiles)
                            {
                                m_mdx.CopyBitmapIntoTexture((Bitmap)m_task.InputImageBitmap, tile.Region, tile.Texture);
                            }
                        }
                        else if (m_task.InputImageData != null)
                            UpdateImageData(m_task.InputImageData);
                    }
                    LoadGraphicsContent(false);

                    // If we successfully recovered from a lost device fall through to rendering
                    if (m_mdx.GraphicsDevice.TestCooperativeLevel().IsFailure)
                        return false;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shared converter handed to every FilterChain this class creates; it exists from a full
        /// load until a full unload.
        /// </summary>
        FilterYUY2RGB m_yuv2rgbFilter;

        /// <summary>
        /// Returns false without rendering when the context was deinitialised or the device can't
        /// be recovered. Preview renders clear the back buffer and draw the checker background
        /// first; final-output renders leave the target as it is.
        /// </summary>
        private bool Process(bool renderPreview, IntPtr windowHandle)
        {
            if (m_mdx == null)
                return false;
            
            if (!TryRecoverLostDevice())
                return false;

            CheckLicense();

            m_processTime = 0;
            m_downloadTime = 0;

            // Start rendering to the preview buffer
            if (renderPreview)
            {
                // Normal preview clears the backbuffer and renders a checker background
                m_mdx.BeginRender();
                m_preview.RenderCheckerBackground();
            }
            else
            {
                // When rendering to a different target we don't want to clear or render a background
                m_mdx.BeginRenderNoClear();
            }

            if(m_task != null)
            { 
                //  Only process images if a task has been started

                // Loop through chains to process and display jobs
                foreach (ImageProcessTile tile in m_task.Tiles)
                {
                    // A fresh chain per tile takes work textures sized to that tile and releases
                    // them at the end of the loop body. The output texture may be one of them, so
                    // it is consumed before Destroy.
                    FilterChain chain = new FilterChain();
                    chain.Create(m_mdx, m_yuv2rgbFilter, tile, null);
                    
                    Texture outputTexture = null;

                    Stopwatch sw = Stopwatch.StartNew();
                    // Pass-through hands over a null list, so only YCbCr conversion can run; an
                    // RGBA32 tile then comes back as its own input texture.
                    if (m_isPassThrough)
                        outputTexture = chain.RenderFilterChain(true, tile.Texture, null);
                    else
                        outputTexture = chain.RenderFilterChain(true, tile.Texture, m_chain);
                    m_processTime += (float)sw.Elapsed.TotalSeconds;

                    // Copy the backbuffer texture into the display preview
                    sw = Stopwatch.StartNew();
                    if (renderPreview)
                    {
                        // Filtered output is drawn with transparency and pass-through output is
                        // drawn opaque. A Transparent background overrides both: drawing is
                        // opaque, with the black back flag set.
                        bool useTransparency = false;
                        bool useBlackBack = false;
                        if (!m_isPassThrough)
                           useTransparency = true;
                        if (PreviewBackground == PreviewBackgroundType.Transparent)
                        {
                            useTransparency = false;
                            useBlackBack = true;
                        }
                        m_preview.RenderJob(outputTexture, tile, useTransparency, useBlackBack);
                    }
                    // If the caller is asking for the final output then copy texture into the final output image
                    else if (m_task.OutputBitmap != null)
                    {
                        Surface surf = outputTexture.GetSurfaceLevel(0);
                        // Only render-target surfaces are copied. When no pass ran, the output is
                        // the tile's input texture and is copied only if that texture is a render
                        // target. Each tile writes its SourceRegion, shifted by its texture
                        // offsets.
                        if ((surf.Description.Usage & Usage.RenderTarget) > 0)
                        {
                            // Write the area into the bitmap
                            m_mdx.CopySurfaceIntoBitmap(surf, m_task.OutputBitmap, tile.SourceRegion, tile.TextureOffsetX, tile.TextureOffsetY);
                        }
                        // Releases the surface reference obtained from GetSurfaceLevel.
                        surf.Dispose();

                    }
                    m_downloadTime += (float)sw.Elapsed.TotalSeconds;

                    chain.Destroy();
                }
            }

            // Present if requested
            if (windowHandle == IntPtr.Zero)
            {
                // Without a window the frame ends with EndRender(true); with one, EndRender(false)
                // is followed by presenting to that window.
                m_mdx.EndRender(true);
            }
            else
            {
                m_mdx.EndRender(false);
                m_mdx.Present(windowHandle);
            }

            return true;
        }

        /// <summary>
        /// Returns null unless a device and a task exist, the task has exactly one tile and the
        /// device is usable. That tile runs through the full filter list, and the task's
        /// CompositeArrayRGBA32 is returned only when the texture copy into it succeeds.
        /// </summary>
        public byte[] GetCompositeRGBA32()
        {
            byte[] output = null;
            if (m_mdx == null)
                return output;
            if (m_task == null)
                return output;

            // Only works for one tile at the moment
            if (m_task.Tiles.Count != 1)
                return output;

            if (!TryRecoverLostDevice())
                return output;

            // Start rendering to the preview buffer
            m_mdx.BeginRenderNoClear();

            // Render to the output texture
            ImageProcessTile tile = m_task.Tiles[0];
            FilterChain chain = new FilterChain();
            chain.Create(m_mdx, m_yuv2rgbFilter, tile, null);
            Texture outputTexture = chain.RenderFilterChain(true, tile.Texture, m_chain);

            // Copy the texture into a byte array
            if (m_mdx.CopyTextureIntoArray(outputTexture, m_task.CompositeArrayRGBA32))
            {
                output = m_task.CompositeArrayRGBA32;
            }
            
            // Clear the render states
            chain.Destroy();
            m_mdx.EndRender(false);
            
            return output;
            
        }

        private void CheckLicense()
        {
        }

        /// <summary>
        /// Decrypts with Triple DES using the given key and IV into a buffer of the ciphertext's
        /// length. With the default PKCS7 padding the plaintext is shorter, so the buffer's
        /// trailing bytes stay zero.
        /// </summary>
        private byte[] Decrypt(byte[] indata, byte[] key, byte[] iv)
        {
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            des.Key = key;
            des.IV = iv;

            MemoryStream ms = new MemoryStream(indata, false);
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Read);
            BinaryReader br = new BinaryReader(cs);
            byte[] data = new byte[indata.Length];
            br.Read(data, 0, indata.Length);
            br.Close();
            cs.Close();
            ms.Close();

            return data;
        }

        /// <summary>
        /// Device-loss handlers: a lost device unloads only pool-dependent content, a reset reloads
        /// it, and disposal unloads everything.
        /// </summary>
        private void GraphicsDevice_DeviceLost(object sender, EventArgs e)
        {
            UnloadGraphicsContent(false);
        }

        private void GraphicsDevice_DeviceReset(object sender, EventArgs e)
        {
            LoadGraphicsContent(false);
        }

        private void GraphicsDevice_Disposing(object sender, EventArgs e)
        {
            UnloadGraphicsContent(true);
        }

        /// <summary>
        /// A full load also builds the YCbCr converter used by every FilterChain, while a partial
        /// load only reloads the preview's resources. The preview is skipped while it is null.
        /// </summary>
        private void LoadGraphicsContent(bool loadAllContent)
        {
            if (loadAllContent)
            {
                // Load content belonging to the device.
                m_yuv2rgbFilter = new FilterYUY2RGB(m_mdx);
            }

            // Reload content belonging to the managed pool
            if (m_preview != null)
                m_preview.LoadGraphicsContent(loadAllContent);
        }

        /// <summary>
        /// Mirrors LoadGraphicsContent: a full unload disposes and clears the converter, and either
        /// kind passes the flag on to the preview if one exists.
        /// </summary>
        private void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent)
            {
                if (m_yuv2rgbFilter != null)
                {
                    m_yuv2rgbFilter.Dispose();
                    m_yuv2rgbFilter = null;
                }
            }

            // Unload content belonging to the managed pool
            if (m_preview != null)
                m_preview.UnloadGraphicsContent(unloadAllContent);
        }
    }
}
