using RenderHeads.GPUImage;
using RenderHeads.GPUImage.ChromaKey;

namespace valdedor {
	/// <summary>
	/// A chroma-key filter paired with its UI controls.
	/// </summary>
	public interface IFilterControl {
		bool Active{ get; set; }
		IImageFilter Filter { get; } 
		/// <summary>
		/// Takes the colour the user picked as the key colour.
		/// </summary>
		void SetPickedColour(System.Drawing.Color c);
		void UpdateControls();
	}
}
