using System;
using Braveren.RenroTia.Api;
using System.Globalization;
using System.Windows.Controls;
using IVideoEngine;

namespace Braveren.RenroTia.Editors.InlayEditor {
    /// <summary>
    /// Validates MouseData to filter out invalid MouseData coming from the Inlay Win32 window
    /// </summary>
    public class MouseDataValidationRule : ValidationRule {
        /// <summary>
        /// Assumes value is a Win32MouseData; anything else throws on the cast. Data equal to
        /// Win32Host.InvalidMouseData fails validation so that it is filtered out.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
            if(((Win32MouseData)value).Equals(Win32Host.InvalidMouseData)) {
                return new ValidationResult(false, "invalid data: filter out");
            } else {
                return new ValidationResult(true, null);
            }
        }
    }
}
