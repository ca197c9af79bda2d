using SlimDX.Direct3D9;
using SlimDX;

namespace RenderHeads.GPUImage
{
	/// <summary>
	/// Chroma blur filter.
	/// Blur each color channel (RGB) separate to blend them together a little better.
	/// </summary>
	public class FilterChromaBlur : ImageFilter
	{
		Effect m_effect;
		EffectHandle m_techBlurH;
		EffectHandle m_techBlurV;
		EffectHandle m_paramTexture;
		EffectHandle m_paramTextureSize;
		EffectHandle m_paramPixelSize;
		EffectHandle m_paramRadius;

		Texture m_texture;

		int m_radiusH;
		int m_radiusV;

		/// <summary>
		/// Selects which technique and radius ApplyState sends: 1 is the vertical pass, and 0 or
		/// any other value falls back to the horizontal pass.
		/// </summary>
		uint m_pass;

		/// <summary>
		/// Gets the number of rendering passes that this filter requires.
		/// </summary>
		/// <value>
		/// The number of passes.
		/// </value>
		public override uint Passes
		{
			get
			{
				// Always two passes, horizontal then vertical, even when one radius is zero;
				// IsPassThrough is the only place that skips the filter.
				return 2;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal blur radius.
		/// </summary>
		/// <value>
		/// The blur radius.
		/// </value>
		[FilterParam]
		public int RadiusH
		{
			get { return m_radiusH; }
			set { m_radiusH = value; }
		}

		/// <summary>
		/// Gets or sets the vertical blur radius.
		/// </summary>
		/// <value>
		/// The blur radius.
		/// </value>
		[FilterParam]
		public int RadiusV
		{
			get { return m_radiusV; }
			set { m_radiusV = value; }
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
				// Both radii must be zero to skip the filter, so a blur in only one direction
				// still runs both passes.
				return m_radiusH == 0 && m_radiusV == 0;
			}
		}



		/// <summary>
		/// Initializes a new instance of the <see cref="FilterChromaBlur"/> class.
		/// </summary>
		public FilterChromaBlur( RenderContext renderer )
		{
			Name = "Chroma Blur";

			// Load the effect from the embedded resources and get handles to all the parameters and techniques.
			m_effect = renderer.CreateEffectFromResource( "RenderHeads.GPUImage.CoreFilters.Shaders.ChromaBlur.fxb" );
			// Registers the base class device loss handling for this filter's effect straight
			// after the effect is created.
			AddBasicDeviceLossHandler( renderer );
			m_paramTexture						= m_effect.GetParameter( null, "baseTexture" );
			m_paramTextureSize					= m_effect.GetParameter( null, "QuadScreenSize" );
			m_paramPixelSize					= m_effect.GetParameter( null, "pixelSize" );
			m_paramRadius						= m_effect.GetParameter( null, "radius" );

			m_techBlurH							= m_effect.GetTechnique( "BlurH" );
			m_techBlurV							= m_effect.GetTechnique( "BlurV" );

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
				// Half a texel in UV space, for example 0.5 / 1920 ≈ 0.00026 for a 1920 pixel wide
				// input. Sharpen sends a whole texel here instead.
				m_effect.SetValue( m_paramPixelSize, new SlimDX.Vector4( 0.5f / desc.Width, 0.5f / desc.Height, 0f, 0f ) );
			}

			// The pass must be set through SetPass before ApplyState, or the filter repeats the
			// technique from the previous call.
			switch ( m_pass )
			{
			case 1:
				m_effect.Technique	= m_techBlurV;
				m_effect.SetValue( m_paramRadius, m_radiusV );
				break;
			case 0:
			default:
				m_effect.Technique	= m_techBlurH;
				m_effect.SetValue( m_paramRadius, m_radiusH );
				break;
			}
		}


		/// <summary>
		/// Restore internal state in this filter back to default values.
		/// </summary>
		public override void RestoreState()
		{
			m_pass				= 0;
			// The default radius of one in each direction means a new filter is not a pass
			// through.
			m_radiusH			= 1;
			m_radiusV			= 1;
		}


		/// <summary>
		/// Get the filters effect so that it can be rendered.
		/// </summary>
		/// <returns></returns>
		public override Effect GetEffect()
		{
			return m_effect;
		}
	
		/// <summary>
		/// Sets the current pass that is about to be rendered.
		/// </summary>
		/// <param name="pass">Pass.</param>
		public override void SetPass( uint pass )
		{
			m_pass = pass;
		}
	}
}
