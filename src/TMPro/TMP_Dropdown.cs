/*
 * Declares a tween contract and enums for vertex sort order, text alignment bit flags and sprite
 * asset import formats.
 */
namespace TMPro
{
    internal interface ITweenValue
    {
        bool ignoreTimeScale { get; }
        float duration { get; }
        bool ValidTarget();
        void TweenValue(float floatPercentage);
    }

    public enum VertexSortingOrder
    {
        Normal,
        Reverse
    }

    public enum _HorizontalAlignmentOptions
    {
        Left = 1,
        Center = 2,
        Right = 4,
        Justified = 8,
        Flush = 16,
        Geometry = 32
    }

    /// <summary>
    /// Each value is a single bit starting at 256, above the highest horizontal bit (32), so one
    /// horizontal and one vertical option can be OR-ed without overlap, e.g. Center 2 | Middle 512
    /// = 514.
    /// </summary>
    public enum _VerticalAlignmentOptions
    {
        Top = 256,
        Middle = 512,
        Bottom = 1024,
        Baseline = 2048,
        Geometry = 4096,
        Capline = 8192
    }
}

namespace TMPro.SpriteAssetUtilities
{
    public enum SpriteAssetImportFormats
    {
        None,
        TexturePacker
    }
}
