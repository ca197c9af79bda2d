using SlimDX.Direct3D9;
using SlimDX;

namespace RenderHeads.GPUImage
{
	/// <summary>
	/// Dilate or Erode the image.
	/// </summary>
	public class FilterDilateErode : ImageFilter
	{
		public enum Mode
		{
			/// <summary>
			/// Dilate the image. Which is like making everything biger.
			/// Good for adding glow around objects and alphas.
			/// </summary>
			Dilate,

			/// <summary>
			/// Erode the image. Which is like making everything smaller.
			/// Good for reducing glow objects and alphas.
			/// </summary>
			Erode,
		};

		public enum Channel
		{
			/// <summary>
			/// Dilate all channels.
			/// </summary>
			RGBA,

			/// <summary>
			/// Dilate Just the alpha channel.
			/// Good for making things more solid.
			/// </summary>
			Alpha,
		};

		Effect m_effect;
		EffectHandle m_techRGBA_Erode;
		EffectHandle m_techRGBA_Dilate;
		EffectHandle m_techAlpha_Erode;
		EffectHandle m_techAlpha_Dilate;
		EffectHandle m_paramTexture;
		EffectHandle m_paramTextureSize;
		EffectHandle m_paramPixelSize;
		EffectHandle m_paramStrength;

		Texture m_texture;

		Mode m_mode;
		Channel m_channel;
		int m_radius;
		float m_strength;

		/// <summary>
		/// Gets the number of times the filter should be applied.
		/// </summary>
		/// <value>
		/// The apply times.
		/// </value>
		public override int ApplyTimes
		{
			get
			{
				// The radius is used as the repeat count, so a radius of 3 runs the single pixel
				// step three times. A radius of 0 or less is treated as a pass through.
				return m_radius;
			}
		}

		/// <summary>
		/// The mode and channel together select one of the four techniques in ApplyState.
		/// </summary>
		[FilterParam]
		public Mode OpMode		{ get { return m_mode; } set { m_mode = value; } }
		[FilterParam]
		public Channel ColourChannel		{ get { return m_channel; } set { m_channel = value; } }
		[FilterParam]
		public int Radius		{ get { return m_radius; } set { m_radius = value; } }
		[FilterParam]
		public float Strength		{ get { return m_strength; } set { m_strength = value; } }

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
				// Either condition skips the filter: a radius below 1 means nothing is repeated,
				// and a strength of 0 gives no change.
				return m_radius < 1 || m_strength == 0;
			}
		}



		/// <summary>
		/// Initializes a new instance of the <see cref="FilterDilateErode"/> class.
		/// </summary>
		public FilterDilateErode( RenderContext renderer )
		{
			// Load the effect from the embedded resources and get handles to all the parameters and techniques.
			m_effect = renderer.CreateEffectFromResource( "RenderHeads.GPUImage.CoreFilters.Shaders.DilateErode.fxb" );
			// Registers the base class device loss handling for this filter's effect straight
			// after the effect is created.
			AddBasicDeviceLossHandler( renderer );
			m_paramTexture						= m_effect.GetParameter( null, "baseTexture" );
			m_paramTextureSize					= m_effect.GetParameter( null, "QuadScreenSize" );
			m_paramPixelSize					= m_effect.GetParameter( null, "pixelSize" );
			m_paramStrength						= m_effect.GetParameter( null, "strength" );

			m_techRGBA_Dilate					= m_effect.GetTechnique( "Dilate" );
			m_techRGBA_Erode					= m_effect.GetTechnique( "Erode" );
			m_techAlpha_Dilate					= m_effect.GetTechnique( "DilateAlpha" );
			m_techAlpha_Erode					= m_effect.GetTechnique( "ErodeAlpha" );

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
				// Half a texel, the same offset as the chroma blur, worked out again from the
				// actual size of the texture on every call.
				m_effect.SetValue( m_paramPixelSize, new SlimDX.Vector4( 0.5f / desc.Width, 0.5f / desc.Height, 0f, 0f ) );
			}

			// Set the combination strength.
			m_effect.SetValue( m_paramStrength, m_strength );

			// Select which technique to use.
			if ( m_mode == Mode.Dilate )
			{
				if ( m_channel == Channel.RGBA )
					m_effect.Technique = m_techRGBA_Dilate;
				else
					m_effect.Technique = m_techAlpha_Dilate;
			}
			else
			{
				if ( m_channel == Channel.RGBA )
					m_effect.Technique = m_techRGBA_Erode;
				else
					m_effect.Technique = m_techAlpha_Erode;
			}
		}


		/// <summary>
		/// Restore internal state in this filter back to default values.
		/// </summary>
		public override void RestoreState()
		{
			m_radius					= 1;
			m_strength					= 1;
			// By default the filter erodes the alpha channel only, by one pixel at full strength.
			m_mode						= Mode.Erode;
			m_channel					= Channel.Alpha;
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
