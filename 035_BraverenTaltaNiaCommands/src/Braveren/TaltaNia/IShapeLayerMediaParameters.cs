using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// 形状图层媒体参数接口
    /// </summary>
    public interface IShapeLayerMediaParameters : IPublicInterface
    {
        /// <summary>
        /// 媒体文件名称
        /// </summary>
        string MediaFileName { get; set; }
    }
}
