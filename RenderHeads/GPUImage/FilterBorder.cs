/*
 * Draws a border over the input image. Four edge distances, a fill colour and a mask colour are
 * kept on the CPU and copied into the Border effect each time ApplyState runs. The constructor
 * loads the effect and looks up its parameter handles once. It then resets the values through
 * RestoreState, so the handles exist before any upload. A caller sets the input with
 * SetInputTexture and then calls ApplyState before drawing. The size sent to the shader comes from
 * the texture's top mip level, not from the width and height passed in.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace RenderHeads.GPUImage
{
	public class FilterBorder : ImageFilter
	{
		Effect					m_effect;
		EffectHandle			m_paramTexture;
		EffectHandle			m_paramTextureSize;
		EffectHandle			m_paramColour;
		EffectHandle			m_paramMask;
		EffectHandle			m_paramTop;
		EffectHandle			m_paramBottom;
		EffectHandle			m_paramLeft;
		EffectHandle			m_paramRight;
		Texture					m_texture;

		float					m_textureWidth;
		float					m_textureHeight;

		private float			m_distTop;
		private float			m_distBot;
		private float			m_distLeft;
		private float			m_distRight;

		private System.Drawing.Color		m_colour;
		private System.Drawing.Color		m_maskColour;
		/// <summary>
		/// Each colour is kept twice: as a Color for the getter and as a 0–1 Vector4 for the
		/// shader. The setters and RestoreState write both forms of the pair together.
		/// </summary>
		private SlimDX.Vector4				m_colourRGBA;
		private SlimDX.Vector4				m_maskRGBA;

		public System.Drawing.Color Colour
		{
			get { return m_colour; }
			set { m_colour = value;
				  // Each byte is divided by 255, so R 255 gives 1.0 and R 128 gives about 0.502.
				  m_colourRGBA = new SlimDX.Vector4(((float)value.R) / 255, ((float)value.G) / 255, ((float)value.B) / 255, ((float)value.A) / 255);
			}
		}

		public System.Drawing.Color Mask
		{
			get { return m_maskColour; }
			set { m_maskColour = value;
				  m_maskRGBA = new SlimDX.Vector4(((float)value.R) / 255, ((float)value.G) / 255, ((float)value.B) / 255, ((float)value.A) / 255);
			}
		}

		public float DistTop
		{
			get { return m_distTop; }
			set { m_distTop = value; }
		}

		public float DistBot
		{
			get { return m_distBot; }
			set { m_distBot = value; }
		}

		public float DistLeft
		{
			get { return m_distLeft; }
			set { m_distLeft = value; }
		}

		public float DistRight
		{
			get { return m_distRight; }
			set { m_distRight = value; }
		}

		/// <summary>
		/// True at the RestoreState defaults, where top and left are 0 and bottom and right are 1.
		/// The fill and mask colours are not checked.
		/// </summary>
		override public bool IsPassThrough
		{
			get
			{
				return ( m_distTop == 0 && m_distBot == 1 &&
						 m_distLeft == 0 && m_distRight == 1 );
			}
		}


		public FilterBorder(RenderContext renderer)
		{
			m_effect = renderer.CreateEffectFromResource("RenderHeads.GPUImage.CoreFilters.Shaders.Border.fxb");
			AddBasicDeviceLossHandler(renderer);

			m_paramTexture = m_effect.GetParameter(null, "baseTexture");
			m_paramTextureSize = m_effect.GetParameter(null, "QuadScreenSize");
			m_paramColour = m_effect.GetParameter(null, "colour");
			m_paramMask = m_effect.GetParameter(null, "colourMask");
			m_paramTop = m_effect.GetParameter(null, "top");
			m_paramBottom = m_effect.GetParameter(null, "bottom");
			m_paramLeft = m_effect.GetParameter(null, "left");
			m_paramRight = m_effect.GetParameter(null, "right");

			RestoreState();
		}


		override public void Dispose()
		{
			if( m_effect != null )
			{	m_effect.Dispose();
				m_effect = null;
			}
		}

		override public void SetInputTexture(Texture texture, float width, float height)
		{
			m_texture = texture;
			m_textureWidth = width;
			m_textureHeight = height;
		}


		override public void ApplyState()
		{
			m_effect.SetTexture(m_paramTexture, m_texture);

			// With no texture, the size parameter keeps whatever value the effect last held, but
			// the colours and distances are still uploaded.
			if( m_texture != null )
			{
				SurfaceDescription desc = m_texture.GetLevelDescription(0);
				m_effect.SetValue( m_paramTextureSize, new SlimDX.Vector4(desc.Width, desc.Height, 0, 0) );
			}

			m_effect.SetValue( m_paramColour, m_colourRGBA );
			m_effect.SetValue( m_paramMask, m_maskRGBA );
			

			m_effect.SetValue( m_paramTop, m_distTop );
			m_effect.SetValue( m_paramBottom, m_distBot );
			m_effect.SetValue( m_paramLeft, m_distLeft );
			m_effect.SetValue( m_paramRight, m_distRight );
		}


		override public void RestoreState()
		{
			// The default fill is fully transparent black and the mask is opaque black. Both forms
			// are written directly because the property setters are not used here.
			m_colourRGBA = new SlimDX.Vector4(0,0,0,0);
			m_colour = System.Drawing.Color.FromArgb(0,0,0,0);

			m_maskRGBA = new SlimDX.Vector4(0,0,0,1);
			m_maskColour = System.Drawing.Color.FromArgb(255,0,0,0);

			m_distTop = 0.0f;
			m_distBot = 1.0f;
			m_distLeft = 0.0f;
			m_distRight = 1.0f;

			m_textureWidth = 1.0f;
			m_textureHeight = 1.0f;
		}


		override public Effect GetEffect()
		{
			return m_effect;
		}
	}
}
