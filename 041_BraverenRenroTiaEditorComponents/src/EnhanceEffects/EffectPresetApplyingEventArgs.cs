/*
 * Event data that gives listeners the preset command for an effect preset being applied.
 */
using System;
using System.Windows;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents.EnhanceEffects
{
  public class EffectPresetApplyingEventArgs : EventArgs
  {
    public IEffectPropertyPresetCommand Command { get; set; }
  }
}
