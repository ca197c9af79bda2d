using System.Windows.Forms;
using RenderHeads.GPUImage;
using RenderHeads.GPUImage.ChromaKey;
using System.Drawing;


namespace valdedor
{
    /// <summary>
    /// Contract for controls that expose an image filter and accept a colour picked from the
    /// preview.
    /// A chroma-key filter paired with its UI controls.
    /// </summary>
    public interface IFilterControl
    {
        bool Active{ get; set; }
        IImageFilter Filter { get; }
        /// <summary>
        /// Takes the colour the user picked as the key colour.
        /// </summary>
        void SetPickedColour(Color c);
        void UpdateControls();
    }

    /// <summary>
    /// Provides no-op defaults so that subclasses override only what they use. The default Filter
    /// is null.
    /// </summary>
    public abstract class FilterControl : UserControl, IFilterControl
    {
        protected bool m_active;

        public bool Active { get { return m_active; } set { m_active = value; } }
        public virtual IImageFilter Filter { get { return null; } }
        public virtual void SetPickedColour(Color c) { }
        public virtual void UpdateControls() { }
        public virtual void Collapse() { }
    }
}
