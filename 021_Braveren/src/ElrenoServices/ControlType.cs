/*
 * Kinds of editor control; the e_ names either add values after Label or alias existing ones.
 */
namespace Braveren.TaltaNia
{
	/// <summary>
	/// Controller control enumerated type
	/// </summary>
	public enum ControlType
	{
		Unknown,
		Numeric,
		Boolean,
		EnumList,
		EnumDropDown,
		Color,
		String,
		Font,
		Input,
		Binary,
		SubProp,
        MaskColor,
        Label,

        // The control kinds of the operator descriptions (009 CXMLOperatorEditorControlDescription).
        e_push_button_control,
        e_name_value_control,
        e_calculated_control,
        e_progress_bar_control,
        /// <summary>
        /// The four names above take 13 to 16, after Label at 12. From here each name reuses an
        /// earlier value, so Enum.ToString on Numeric may give any of its three names.
        /// </summary>
        e_unknown_control_type = Unknown,
        e_toggle_button_control = Boolean,
        e_slider_control = Numeric,
        e_slider_edit_control = Numeric,
        e_edit_control = String,
        e_static_control = Label,
        e_combo_control = EnumDropDown,
        e_list_control = EnumList,
	};
}
