/*
 * Declares what a shader filter exposes: effect, input texture, pass selection, state apply and
 * restore, and enable, repeat, pass-count and mode flags.
 */
using SlimDX.Direct3D9;

namespace RenderHeads.GPUImage
{
    public interface IImageFilter
    {
        void SetInputTexture(SlimDX.Direct3D9.Texture texture, float width, float height);

        Effect GetEffect();
        void SetPass(uint pass);

        void ApplyState();
        void RestoreState();

        bool Enabled {get;set;}
        int ApplyTimes { get;}
        uint Passes { get;}
        bool IsPassThrough { get;}
        bool IsInplace { get;}
    }
}
