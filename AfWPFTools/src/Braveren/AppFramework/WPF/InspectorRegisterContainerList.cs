using System.Collections.Generic;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The register containers an inspector panel shows, declared as an application resource in
    /// XAML and handed to the panels' RegisterContainers property.
    /// </summary>
    public class InspectorRegisterContainerList : List<object>
    {
    }
}
