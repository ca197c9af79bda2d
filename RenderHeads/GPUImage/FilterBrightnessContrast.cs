using SlimDX.Direct3D9;
using SlimDX;

namespace RenderHeads.GPUImage
{
	/// <summary>
	/// Brightness Contrast filter.
	/// Very simple example of a filter that will render directly from an input to an output.
	/// </summary>
	public class FilterBrightnessContrast : ImageFilter
	{
		Effect m_effect;
		EffectHandle m_paramTexture;
		EffectHandle m_paramTextureSize;
		EffectHandle m_paramBrightness;
		EffectHandle m_paramContrast;

		Texture m_texture;

		float m_brightness;
		float m_contrast;

		/// <summary>
		/// Gets or sets the brightness.
		/// </summary>
		/// <value>
		/// The brightness.
		/// </value>
		public float Brightness
		{
			get { return m_brightness; }
			// The value is not clamped; it goes to the shader as it is on the next ApplyState.
			set { m_brightness = value; }
		}

		/// <summary>
		/// Gets or sets the contrast.
		/// </summary>
		/// <value>
		/// The contrast.
		/// </value>
		public float Contrast
		{
			get { return m_contrast; }
			set { m_contrast = value; }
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
				// The defaults that leave the image unchanged are brightness 0 and contrast 1,
				// which are also the values RestoreState sets.
				return m_brightness == 0 && m_contrast == 1;
			}
		}



		/// <summary>
		/// Unlike the other filters, this one sets no Name.
		/// </summary>
		public FilterBrightnessContrast( RenderContext renderer )
		{
			// Load the effect from the embedded resources and get handles to all the parameters and techniques.
			m_effect = renderer.CreateEffectFromResource( "RenderHeads.GPUImage.CoreFilters.Shaders.BrightnessContrast.fxb" );
			AddBasicDeviceLossHandler( renderer );
			// Parameter names must match the names in the compiled shader. GetParameter is called
			// with a null parent, so it looks the names up at the top level of the effect.
			m_paramTexture						= m_effect.GetParameter( null, "baseTexture" );
			m_paramTextureSize					= m_effect.GetParameter( null, "QuadScreenSize" );
			m_paramBrightness					= m_effect.GetParameter( null, "brightness" );
			m_paramContrast						= m_effect.GetParameter( null, "contrast" );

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

			// No technique is selected, so the effect uses whichever technique it already has.
			m_effect.SetValue( m_paramBrightness, m_brightness );
			m_effect.SetValue( m_paramContrast, m_contrast );
		}


		/// <summary>
		/// Restore internal state in this filter back to default values.
		/// </summary>
		public override void RestoreState()
		{
			m_brightness		= 0;
			m_contrast			= 1;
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
