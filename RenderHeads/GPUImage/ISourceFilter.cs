namespace RenderHeads.GPUImage
{
    /// <summary>
    /// A source of images for the filters, such as SourceFilterImage.
    /// </summary>
    public interface ISourceFilter
    {
    }
}
