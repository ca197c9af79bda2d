using SlimDX.Direct3D9;
using SlimDX;
using System.Drawing;
using RenderHeads.GPUImage.CoreFilters.Properties;

namespace RenderHeads.GPUImage
{
	/// <summary>
	/// White Balance - Tint the display towards a target colour.
	/// </summary>
	public class FilterWhiteBalance : ImageFilter
	{
		Effect m_effect;
		EffectHandle m_paramTexture;
		EffectHandle m_paramTextureSize;
		EffectHandle m_paramRed;
		EffectHandle m_paramGreen;
		EffectHandle m_paramBlue;
		EffectHandle m_paramStrength;
		EffectHandle m_paramKeepWhite;
		/// <summary>
		/// These techniques are not looked up in the constructor and are never assigned, so the
		/// effect runs whichever technique it already has.
		/// </summary>
		EffectHandle m_techNormal;
		EffectHandle m_techKeepLuma;

		Texture m_texture;

		Color m_midColour;
		/// <summary>
		/// Cached copy of MidColour as floats from 0 to 1, rebuilt in the MidColour setter. Write
		/// the field only through the property, or the cache goes stale.
		/// </summary>
		Vector4 m_midColourRGB;
		float m_strength;
		float m_keepWhite;

		/// <summary>
		/// Gets or sets the midtones colour.
		/// </summary>
		/// <value>
		/// The midtones colour.
		/// </value>
		[FilterParam]
		public Color MidColour
		{
			get { return m_midColour; }
			set { 
						m_midColour = value;
						// Each byte is divided by 255, so Color.Gray (128,128,128) gives about
						// 0.502 per channel. Alpha is fixed at 1 and is not sent to the shader.
						m_midColourRGB = new SlimDX.Vector4( value.R / 255.0f, value.G / 255.0f, value.B / 255.0f, 1 );
					}
		}

		/// <summary>
		/// Gets or sets the balance strength.
		/// </summary>
		/// <value>
		/// The strength.
		/// </value>
		[FilterParam]
		public float Strength
		{
			get { return m_strength; }
			set { m_strength = value; }
		}

		/// <summary>
		/// Gets or sets keeping bright pixels white.
		/// </summary>
		/// <value>
		/// The keep white amount.
		/// </value>
		[FilterParam]
		public float KeepWhite
		{
			get { return m_keepWhite; }
			set { m_keepWhite = value; }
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
				// Only Strength decides the pass through: the midtone colour and KeepWhite are
				// ignored, and even a neutral gray still runs the shader.
				return m_strength == 0;
			}
		}



		public FilterWhiteBalance( RenderContext renderer )
		{
			// Load the effect from the embedded resources and get handles to all the parameters and techniques.
			m_effect = renderer.CreateEffectFromResource( "RenderHeads.GPUImage.CoreFilters.Shaders.WhiteBalance.fxb" );
			// Registers the base class device loss handling for this filter's effect straight
			// after the effect is created.
			AddBasicDeviceLossHandler( renderer );
			m_paramTexture					= m_effect.GetParameter( null, "baseTexture" );
			m_paramTextureSize				= m_effect.GetParameter( null, "QuadScreenSize" );
			m_paramRed						= m_effect.GetParameter( null, "red" );
			m_paramGreen					= m_effect.GetParameter( null, "green" );
			m_paramBlue						= m_effect.GetParameter( null, "blue" );
			m_paramStrength					= m_effect.GetParameter( null, "strength" );
			m_paramKeepWhite				= m_effect.GetParameter( null, "keepwhite" );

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
			
			
			// Set the combat colour.
			m_effect.SetValue( m_paramRed, -m_midColourRGB.X );
			m_effect.SetValue( m_paramGreen, -m_midColourRGB.Y );
			m_effect.SetValue( m_paramBlue, -m_midColourRGB.Z );

			// Set strength of the effect.
			m_effect.SetValue( m_paramStrength, m_strength );

			// Set the keep white value.
			m_effect.SetValue( m_paramKeepWhite, m_keepWhite );
		}


		/// <summary>
		/// Restore internal state in this filter back to default values.
		/// </summary>
		public override void RestoreState()
		{
			// Goes through the property rather than the field so that m_midColourRGB is refreshed
			// as well.
			MidColour						= Color.Gray;
			m_strength						= 1;
			m_keepWhite						= 1;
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
