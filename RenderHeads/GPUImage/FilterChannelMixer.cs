using SlimDX.Direct3D9;
using SlimDX;

namespace RenderHeads.GPUImage
{
	/// <summary>
	/// Channel Mixer - Remap colour channels.
	/// </summary>
	public class FilterChannelMixer : ImageFilter
	{
		Effect m_effect;
		EffectHandle m_paramTexture;
		EffectHandle m_paramTextureSize;
		EffectHandle m_paramRed;
		EffectHandle m_paramGreen;
		EffectHandle m_paramBlue;

		Texture m_texture;

		/// <summary>
		/// Each vector is one row of the mix and holds the weights of the three input channels. The
		/// identity rows (1,0,0), (0,1,0) and (0,0,1) give the image back unchanged.
		/// </summary>
		Vector3 m_red;
		Vector3 m_green;
		Vector3 m_blue;



		/// <summary>
		/// Gets or sets the red channels B G R mix.
		/// </summary>
		/// <value>
		/// The red.
		/// </value>
		[FilterParam]
		public Vector3 Red
		{
			get { return m_red; }
			set { m_red = value; }
		}

		/// <summary>
		/// Gets or sets the green channels B G R mix.
		/// </summary>
		/// <value>
		/// The green.
		/// </value>
		[FilterParam]
		public Vector3 Green
		{
			get { return m_green; }
			set { m_green = value; }
		}

		/// <summary>
		/// Gets or sets the blue channels B G R mix.
		/// </summary>
		/// <value>
		/// The blue.
		/// </value>
		[FilterParam]
		public Vector3 Blue
		{
			get { return m_blue; }
			set { m_blue = value; }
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
				// This is an exact float comparison, so a row such as (0.9999,0,0) will still run
				// the shader.
				return m_red == new Vector3( 1,0,0 ) && m_green == new Vector3( 0,1,0 ) && m_blue == new Vector3( 0,0,1 );
			}
		}



		public FilterChannelMixer( RenderContext renderer )
		{
			// Load the effect from the embedded resources and get handles to all the parameters and techniques.
			m_effect = renderer.CreateEffectFromResource( "RenderHeads.GPUImage.CoreFilters.Shaders.ChannelMixer.fxb" );
			// Registers the base class device loss handling for this filter's effect straight
			// after the effect is created.
			AddBasicDeviceLossHandler( renderer );
			m_paramTexture						= m_effect.GetParameter( null, "baseTexture" );
			m_paramTextureSize					= m_effect.GetParameter( null, "QuadScreenSize" );
			m_paramRed							= m_effect.GetParameter( null, "rGain" );
			m_paramGreen						= m_effect.GetParameter( null, "gGain" );
			m_paramBlue							= m_effect.GetParameter( null, "bGain" );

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


			// Each row is widened to a Vector4 with W set to 0 before it is sent to rGain, gGain
			// and bGain.
			m_effect.SetValue( m_paramRed, new Vector4( m_red.X, m_red.Y, m_red.Z, 0 ) );
			m_effect.SetValue( m_paramGreen, new Vector4( m_green.X, m_green.Y, m_green.Z, 0 ) );
			m_effect.SetValue( m_paramBlue, new Vector4( m_blue.X, m_blue.Y, m_blue.Z, 0 ) );
		}


		/// <summary>
		/// Restore internal state in this filter back to default values.
		/// </summary>
		public override void RestoreState()
		{
			// Starts from the identity mix so that a new filter passes the image through.
			m_red						= new Vector3(1,0,0);
			m_green						= new Vector3(0,1,0);
			m_blue						= new Vector3(0,0,1);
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
