using SlimDX.Direct3D9;
using SlimDX;
using RenderHeads.GPUImage.CoreFilters.Properties;

namespace RenderHeads.GPUImage
{
	/// <summary>
	/// RGB Balance - Adjust the BGR balance of the image.
	/// </summary>
	public class FilterRGBBalance : ImageFilter
	{
		Effect m_effect;
		EffectHandle m_paramTexture;
		EffectHandle m_paramTextureSize;
		EffectHandle m_paramRed;
		EffectHandle m_paramGreen;
		EffectHandle m_paramBlue;
		EffectHandle m_techNormal;
		EffectHandle m_techKeepLuma;

		Texture m_texture;

		float m_red;
		float m_green;
		float m_blue;
		bool m_preserveLuma;

		/// <summary>
		/// Gets or sets the red.
		/// </summary>
		/// <value>
		/// The red.
		/// </value>
		[FilterParam]
		public float Red
		{
			get { return m_red; }
			set { m_red = value; }
		}

		/// <summary>
		/// Gets or sets the green.
		/// </summary>
		/// <value>
		/// The green.
		/// </value>
		[FilterParam]
		public float Green
		{
			get { return m_green; }
			set { m_green = value; }
		}

		/// <summary>
		/// Gets or sets the blue.
		/// </summary>
		/// <value>
		/// The blue.
		/// </value>
		[FilterParam]
		public float Blue
		{
			get { return m_blue; }
			set { m_blue = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [preserve luminance].
		/// </summary>
		/// <value>
		///   <c>true</c> if [preserve luminance]; otherwise, <c>false</c>.
		/// </value>
		[FilterParam]
		public bool PreserveLuminance
		{
			get { return m_preserveLuma; }
			set { m_preserveLuma = value; }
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
				// PreserveLuminance does not count here: with all three offsets at zero the filter
				// is skipped whichever technique would be chosen.
				return m_red == 0 && m_green == 0 && m_blue == 0;
			}
		}



		public FilterRGBBalance( RenderContext renderer )
		{
			// Load the effect from the embedded resources and get handles to all the parameters and techniques.
			m_effect = renderer.CreateEffectFromResource( "RenderHeads.GPUImage.CoreFilters.Shaders.RGBBalance.fxb" );
			// Registers the base class device loss handling for this filter's effect straight
			// after the effect is created.
			AddBasicDeviceLossHandler( renderer );
			m_paramTexture			= m_effect.GetParameter( null, "baseTexture" );
			m_paramTextureSize		= m_effect.GetParameter( null, "QuadScreenSize" );
			m_paramRed				= m_effect.GetParameter( null, "red" );
			m_paramGreen			= m_effect.GetParameter( null, "green" );
			m_paramBlue				= m_effect.GetParameter( null, "blue" );
			// The two techniques are the same except for luminance handling; ApplyState picks one
			// of them on every call from m_preserveLuma.
			m_techNormal			= m_effect.GetTechnique( "RGBBalance" );
			m_techKeepLuma			= m_effect.GetTechnique( "RGBBalanceKeepLuma" );
			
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
			}
			
			// Set the BGR coefficients.
			m_effect.SetValue( m_paramRed, m_red );
			m_effect.SetValue( m_paramGreen, m_green );
			m_effect.SetValue( m_paramBlue, m_blue );

			// Set the technique.
			if ( m_preserveLuma )
				m_effect.Technique = m_techKeepLuma;
			else
				m_effect.Technique = m_techNormal;
		}


		/// <summary>
		/// Restore internal state in this filter back to default values.
		/// </summary>
		public override void RestoreState()
		{
			m_red				= m_green = m_blue = 0;
			// Luminance is preserved by default, and RestoreState puts this back to true.
			m_preserveLuma		= true;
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
