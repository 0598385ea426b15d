/*
 * Change-notifying model with one readable and writable setting, the startup page type; the region
 * only groups the interface.
 */
namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework.WPF;
    using System.ComponentModel;

    #region IStartupPageSettingModel
    public interface IStartupPageSettingModel : IModel, INotifyPropertyChanged
    {
        /// <summary>
        /// 选择启动界面类型
        /// </summary>
        StartUpPageType StartUpPageType { get; set; }
    }
    #endregion IStartupPageSettingModel
}
