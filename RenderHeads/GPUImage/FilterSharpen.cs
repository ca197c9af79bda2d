using SlimDX.Direct3D9;
using SlimDX;

namespace RenderHeads.GPUImage
{
	/// <summary>
	/// Sharpen the image.
	/// </summary>
	public class FilterSharpen : ImageFilter
	{
		Effect m_effect;
		EffectHandle m_paramTexture;
		EffectHandle m_paramTextureSize;
		EffectHandle m_paramPixelSize;
		EffectHandle m_paramFactor;

		Texture m_texture;

		float m_factor;



		/// <summary>
		/// Gets or sets the sharpen factor.
		/// </summary>
		/// <value>
		/// The factor.
		/// </value>
		[FilterParam]
		public float Factor
		{
			get { return m_factor; }
			set { m_factor = value; }
		}


		/// <summary>
		/// Returns true if the filter is effectively a pass through (null filter).
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is a pass through filter; otherwise, <c>false</c>.
		/// </value>
		public override bool IsPassThrough
		{
			get
			{
				// A factor of zero is the pass through case, and it is also the value RestoreState
				// sets, so a new sharpen filter does nothing until Factor is changed.
				return m_factor == 0;
			}
		}



		/// <summary>
		/// Initializes a new instance of the <see cref="FilterSharpen"/> class.
		/// </summary>
		public FilterSharpen( RenderContext renderer )
		{
			// Load the effect from the embedded resources and get handles to all the parameters and techniques.
			m_effect = renderer.CreateEffectFromResource( "RenderHeads.GPUImage.CoreFilters.Shaders.Sharpen.fxb" );
			AddBasicDeviceLossHandler( renderer );
			m_paramTexture						= m_effect.GetParameter( null, "baseTexture" );
			m_paramTextureSize					= m_effect.GetParameter( null, "QuadScreenSize" );
			m_paramPixelSize					= m_effect.GetParameter( null, "pixelSize" );
			m_paramFactor						= m_effect.GetParameter( null, "factor" );

			RestoreState();
		}

		/// <summary>
		/// Deletes this instance, called when a filter has been replaced and the original filter is no longer required.
		/// </summary>
		public override void Dispose()
		{
			if ( m_effect != null )
			{
				m_effect.Dispose();
				m_effect = null;
			}
		}

		/// <summary>
		/// Set the input texture and texture settings.
		/// </summary>
		/// <param name="texture">Input texture.</param>
		/// <param name="width">input texture(s) width in pixels.</param>
		/// <param name="height">input texture(s) height in pixels.</param>
		public override void SetInputTexture( Texture texture, float width, float height )
		{
			m_texture = texture;
		}

		/// <summary>
		/// Applies the state of the class to the DirectX device.
		/// </summary>
		public override void ApplyState()
		{
			// Set the input texture.
			m_effect.SetTexture( m_paramTexture, m_texture );
			
			// Set texture and source size.
			if ( m_texture != null )
			{
				SurfaceDescription desc = m_texture.GetLevelDescription( 0 );
				m_effect.SetValue( m_paramTextureSize, new SlimDX.Vector4( desc.Width, desc.Height, 0f, 0f ) );
				// A full texel step, for example 1 / 1280 ≈ 0.00078, where the blur and dilate
				// filters use half a texel.
				m_effect.SetValue( m_paramPixelSize, new SlimDX.Vector4( 1.0f / desc.Width, 1.0f / desc.Height, 0f, 0f ) );
			}

			// The factor is not clamped, and negative values are passed to the shader unchanged.
			m_effect.SetValue( m_paramFactor, m_factor );
		}


		/// <summary>
		/// Restore internal state in this filter back to default values.
		/// </summary>
		public override void RestoreState()
		{
			m_factor						= 0;
		}


		/// <summary>
		/// Get the filters effect so that it can be rendered.
		/// </summary>
		/// <returns></returns>
		public override Effect GetEffect()
		{
			return m_effect;
		}
	}
}
