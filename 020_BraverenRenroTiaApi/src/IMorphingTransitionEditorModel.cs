/*
 * Declares one callback receiving an edited point list and the name of its canvas.
 */
using System.Windows;
using Braveren.AppFramework.WPF;
using System.Collections.Generic;

namespace Braveren.RenroTia.Api
{
	public interface IMorphingTransitionEditorModel
    {
        void OnAdjustPointListChanged(List<System.Windows.Point> motionPath, string canvasName);
    }
}
