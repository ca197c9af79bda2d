namespace RenderHeads.GPUImage
{
	using System;
	using SlimDX;
	using SlimDX.Direct3D9;

	/// <summary>
	/// Base class for filters. By default a filter has one pass, is applied once, and has no
	/// per-pass sub-filters.
	/// </summary>
	public abstract class ImageFilter : IImageFilter, IDisposable
	{
		//
		// IImageFilter
		//
		public string Name
		{
			get;
			set;
		}

		[FilterParam]
		public bool Enabled
		{
			get { return m_isEnabled; }
			set { m_isEnabled = value; }
		}
		private bool m_isEnabled = true;

		public virtual int ApplyTimes
		{
			get { return 1; }
		}

		public virtual uint Passes
		{
			get { return 1; }
		}
		
		//
		// Pass management, not used for basic filters
		//
		public virtual void SetPass(uint pass)
		{

		}

		public abstract void SetInputTexture(Texture texture, float width, float height);

		public abstract Effect GetEffect();
		
		public virtual void RestoreState()
		{

		}
		
		public virtual void Start()
		{

		}
		
		public virtual void End()
		{

		}

		public abstract void ApplyState();

		public virtual bool IsPassThrough
		{
			get { return false; }
		}

		public virtual bool IsInplace
		{
			get { return false; }
		}
		
		/// <summary>
		/// Returns false by default, meaning no pass supplies its own filter or texture.
		/// </summary>
		public virtual bool GetPassFilter(uint pass, out ImageFilter filter, out Texture texture)
		{
			filter = null;
			texture = null;
			return false;
		}

		/// <summary>
		/// Handlers are only hooked when an effect exists, so the default handlers never call into
		/// a null effect. Call this after the effect has been created.
		/// </summary>
		protected void AddBasicDeviceLossHandler(RenderContext renderer)
		{
			if (GetEffect() != null)
			{
				renderer.OnDeviceLost += new RenderContext.BasicDelegate(renderer_OnDeviceLost);
				renderer.OnDeviceReset += new RenderContext.BasicDelegate(renderer_OnDeviceReset);
			}
		}

		/// <summary>
		/// Undoes AddBasicDeviceLossHandler; a filter calls this when it is disposed, so the
		/// renderer no longer calls into it.
		/// </summary>
		protected void RemoveBasicDeviceLossHandler(RenderContext renderer)
		{
			renderer.OnDeviceLost -= new RenderContext.BasicDelegate(renderer_OnDeviceLost);
			renderer.OnDeviceReset -= new RenderContext.BasicDelegate(renderer_OnDeviceReset);
		}

		/// <summary>
		/// A filter that was disposed without RemoveBasicDeviceLossHandler has no effect left, and
		/// there is nothing to tell.
		/// </summary>
		protected virtual void renderer_OnDeviceLost()
		{
			if (GetEffect() != null)
				GetEffect().OnLostDevice();
		}

		protected virtual void renderer_OnDeviceReset()
		{
			if (GetEffect() != null)
				GetEffect().OnResetDevice();
		}

		public abstract void Dispose();
	}
}
