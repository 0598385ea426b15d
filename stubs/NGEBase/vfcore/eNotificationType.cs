// Stand-in for the native titler's eNotificationType: the kind of change the titler reports to its clients.
namespace vfcore
{
	public enum eNotificationType
	{
		NT_Invalid,
		NT_TimeChanged,
		NT_LayerTextChanged,
		NT_LayerStyleChanged,
		NT_LayerPropertyChanged,
		NT_LayerDrawAsOpaqueChanged,
		NT_TabStopChanged,
		NT_LayerColorChanged,
		NT_TextAlignmentChanged,
		NT_VisibilityChanged,
		NT_TextStyleChanged,
		NT_SafeAreaChanged,
		NT_SelectionChanged,
		NT_AddRemoveObject,
		NT_BackgroundChanged,
		NT_PreferencesChanged,
		NT_MarginsChanged,
		NT_BoundingBoxSelChanged,
		NT_ClippingAreaChanged,
		NT_DragGrab,
		NT_DragDrop,
		NT_DragEnd,
		NT_ReflowFinish,
		NT_ZoomScroll,
		NT_ObjectPropertiesDirty,
		NT_UpdateOneProperty,
		NT_FocusFrame
	}
}
