/*
 * Declares an export module contract that raises a feature-activation event, returns descriptions
 * and properties for an operator ID, and hands out device access and control.
 */
using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public interface IExportModuleManager : IPublicInterface
    {
        event EventHandler<FeatureActivationEventArgs>  FeatureActivation;
        
        IOperatorTypeDescription GetOperatorTypeDescription(OperatorId ID);
        IOperatorEditorDescription GetEditorDescription(OperatorId ID);
        IOperatorProperty GetOperatorProperties(OperatorId ID);
        IExportDeviceAccess GetDeviceAccess();
        IDeviceManagerControl GetManagerControl();
    }
}
