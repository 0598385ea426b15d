/*
 * Runs the selected transformer on the thread Do starts. Managed-engine transformers are loaded as
 * plugins keyed by their type name, given the document ID and output file name, run, and then
 * unloaded. Other transformers go through unmanaged loading, initialization and transformation.
 * Failures return after DisplayError, which reports to the host and signals the done event; the
 * normal end and the exception path signal it at the bottom. The file also resolves plugin paths
 * against the operator manager's smart path and builds an XML property block from the document's
 * video settings.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using System.Windows;
using SmartInterfaces;
using IST = Braveren.TaltaNia;
/// <summary>
/// Part of CEnumeratorSmartManager class. Contains all methods for transformation.
/// </summary>
public partial class CEnumeratorSmartManager
{
    /// <summary>
    /// Clears the success flag first so a failed run never reports the previous run's result.
    /// </summary>
    private void TransformationThreadProcessing()
    {
        th_exportSuccess = false;

        DisplayErrorType eDisplayErrorType = DisplayErrorType.None;
        // After an exception the event is set twice, once by DisplayError and once below; setting
        // a manual reset event again changes nothing.
        try
        {
            // The managed path sets th_exportSuccess once the plugin succeeds.
            if (CurrentTransformerTypeDescription.ID.Engine == SmartGeneratorDefines.ManagedEngineGuid)
            {
                if (!DoManaged())
                {
                    DisplayError(DisplayErrorType.Cancel, "");
                    return;
                }

                th_exportSuccess = true;
            }
            else
            {
                // A plugin already loaded for the current transformer is reused; a load failure is
                // reported as Unknown.
                if (!IsCurrentTransformerLoaded())
                    if (!LoadUnmanagedPlugin())
                    {
                        DisplayError(DisplayErrorType.Unknown, "");
                        return;
                    }

                if (_isCanceled)
                {
                    DisplayError(DisplayErrorType.Cancel, "");
                    return;
                }

                // InitTransformation reports its own error type through the ref argument.
                if (!InitTransformation(ref eDisplayErrorType))
                {
                    DisplayError(eDisplayErrorType, "");
                    return;
                }

                if (!DoTransformation())
                {
                    DisplayError(DisplayErrorType.Cancel, "");
                    return;
                }

                th_exportSuccess = true;
            }
        }
        catch (Exception ex)
        {
            Braveren.AppFramework.DebugLog.Traceln(Users.TransformService, Levels.Error, "Exception during TransformationThreadProcessing!!! :\n{0}\n", ex.ToString());

            DisplayError(DisplayErrorType.Exception, ex.Message);
        }

        th_exportDoneEvent.Set();
    }

    /// <summary>
    /// Setting the event here lets early returns release Do without reaching the final Set.
    /// </summary>
    private void DisplayError(DisplayErrorType errorType, string message)
    {
        _host.OnDisplayError(new DisplayErrorEventArgs(errorType, message));
        th_exportDoneEvent.Set();
    }

    #region Private methods

    /// <summary>
    /// The type description's name keys the loader. An already loaded plugin is reused; otherwise
    /// the editor description's custom module path is resolved against the smart path and loaded.
    /// _currentManagedPlugin may stay null.
    /// </summary>
    private void LoadManagedPlugin()
    {
        string path = CurrentTransformerTypeDescription.name;

        _currentManagedPlugin = _managedPluginsLoader.GetLoadedPlugin(path);

        if (_currentManagedPlugin == null)
        {
            string relativeCustomModulePath = CurrentTransformerEditorDescription.CustomModule;
            string pluginPath = GetPluginPath(relativeCustomModulePath);

            _currentManagedPlugin = _managedPluginsLoader.Load(path, pluginPath);            
        }
    }

    private void UnLoadManagedPlugin()
    {
        string path = CurrentTransformerTypeDescription.name;
        _managedPluginsLoader.UnLoad(path);
        _currentManagedPlugin = null;
    }

    /// <summary>
    /// Returns false without running anything when loading fails. With document ID 0 it unloads and
    /// returns false. When SetDocument fails it returns at once, before the unload step.
    /// </summary>
    private bool DoManaged()
    {
        bool plugineResult = false;
        LoadManagedPlugin();

        if (_currentManagedPlugin == null)
            return false;

        uint documentUniqueID = _host.DocumentId;

        if (documentUniqueID != 0)
        {
            if (!_currentManagedPlugin.SetDocument(documentUniqueID))
                return false;

            _currentManagedPlugin.SetOutputFileName(th_filename);

            plugineResult = _currentManagedPlugin.Do();
        }

        UnLoadManagedPlugin();
        return plugineResult;
    }

    /// <summary>
    /// Returns null when the document ID is 0 or the document manager returns no document;
    /// otherwise returns the document's root object viewed as ISmartCollection.
    /// </summary>
    private ISmartCollection GetRootSmartCollection()
    {
        uint documentUniqueID = _host.DocumentId;

        if (documentUniqueID == 0)
            return null;

        IDocumentManager docMnagerIfc = PublicInterface.Get<IDocumentManager>();

        IDocument currentDocument = docMnagerIfc.GetDocument(documentUniqueID);
        if (currentDocument == null)
            return null;

        IObjectSnapshot documentComponent = currentDocument.GetObject(currentDocument.RootObjectId);

        return documentComponent.As<ISmartCollection>();
    }

    /// <summary>
    /// Example: with SmartPath "C:/A/B/" and "../../x.dll", the first step trims "C:/A/B/" to
    /// "C:/A/", the second trims "C:/A/" to "C:/", and the result is "C:/x.dll". SmartPath is assumed
    /// to end with "/".
    /// </summary>
    private string GetPluginPath(string relativePath)
    {
        // A relative path with no leading "../" is appended to the base unchanged.
        string basePath = _operatorManager.SmartPath;
        if (relativePath.StartsWith(_relativePrefix))
        {
            do
            {
                relativePath = relativePath.Remove(0, _relativePrefix.Length);
                // Dropping the trailing separator first makes LastIndexOf find the parent's
                // separator, and the Remove then keeps text up to and including it.
                basePath = basePath.Remove(basePath.Length - 1, 1);
                int lastDirPos = basePath.LastIndexOf(_dirPrefix);
                basePath = basePath.Remove(lastDirPos + _dirPrefix.Length, basePath.Length - lastDirPos - _dirPrefix.Length);
            }
            while (relativePath.StartsWith(_relativePrefix));
        }

        return basePath + relativePath;
    }

    /// <summary>
    /// Returns an empty string when the video settings equal a default VideoFormat. Otherwise it
    /// wraps six parameter tags, with IDs 0 to 5, in an opening and a closing property element.
    /// </summary>
    private string GetAdditionalParameters(ISmartCollection currentSmartCollection)
    {
        string parameters = string.Empty;

        if (currentSmartCollection.VideoSettings.Equals(new VideoFormat()))
            return parameters;

        

        parameters = CXML_Marks.OpenMark;
        parameters += OperatorXMLTags.Property_NodeName;
        parameters += CXML_Marks.CloseMark;


        parameters += GetParameterTag(
                            Convert.ToString("FrameLength"),
                            0,                                           
                            Convert.ToString((double)currentSmartCollection.VideoSettings.FrameLength),
                            "Double");

        parameters += GetParameterTag(
                            Convert.ToString("InterlacedType"),
                            1,
                            Convert.ToString((int)currentSmartCollection.VideoSettings.InterlacedType.Value),
                            "Long");

        // "G25" asks for up to 25 significant digits, so the aspect ratio is not shortened to the
        // default precision.
        double value = currentSmartCollection.VideoSettings.PixelAspect.Value;
        parameters += GetParameterTag(
                            Convert.ToString("PixelAspect"),
                            2,
                            value.ToString("G25"),
                            "Double");

        parameters += GetParameterTag(
                            Convert.ToString("PixelX"),
                            3,
                            Convert.ToString(currentSmartCollection.VideoSettings.PixelX.Value),
                            "Long");

        parameters += GetParameterTag(
                            Convert.ToString("PixelY"),
                            4,
                            Convert.ToString(currentSmartCollection.VideoSettings.PixelY.Value),
                            "Long");

        parameters += GetParameterTag(
                                    Convert.ToString("StereoscopicType"),
                                    5,
                                    Convert.ToString((int)currentSmartCollection.VideoSettings.StereoscopicType.Value),
                                    "Long");

        parameters += CXML_Marks.OpenMark;
        parameters += CXML_Marks.EndMark;
        parameters += OperatorXMLTags.Property_NodeName;
        parameters += CXML_Marks.CloseMark;

        return parameters;
    }

    /// <summary>
    /// Builds one empty element with name, ID, value and type attributes, each value wrapped in
    /// BracketMark and separated by spaces. The value attribute uses EqualMark where the others use
    /// a literal "=".
    /// </summary>
    private string GetParameterTag(string name, uint id, string value, string type)
    {
        string tag = string.Empty;
        tag += CXML_Marks.OpenMark;
        tag += OperatorXMLTags.UIDesc_Preset_Parameter_NodeName + " ";
        tag += OperatorXMLTags.UIDesc_Preset_Name + "=" + CXML_Marks.BracketMark;
        tag += name + CXML_Marks.BracketMark + " ";
        tag += OperatorXMLTags.UIDesc_Preset_Parameter_ID + "=" + CXML_Marks.BracketMark;
        tag += Convert.ToString(id) + CXML_Marks.BracketMark + " ";
        tag += OperatorXMLTags.UIDesc_Preset_Parameter_Value + CXML_Marks.EqualMark + CXML_Marks.BracketMark;
        tag += value + CXML_Marks.BracketMark + " ";
        tag += OperatorXMLTags.UIDesc_Preset_Parameter_Type + "=" + CXML_Marks.BracketMark;
        tag += type + CXML_Marks.BracketMark;
        tag += CXML_Marks.EndMark;
        tag += CXML_Marks.CloseMark;
        return tag;
    }
    #endregion
}
