using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using System.Xml;
using Braveren.RenroTia.Api;

#if NO_RENROTIA
#else
#endif

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
  public interface IImageGeometryConsumer
  {
    bool UpdateGeometry(Size orgsize, ImageOperations ops);
  }

  public interface IImageGeometryOperator
  {
    Point TransformPoint(Size SourceDimensions, Point SourcePoint);
    Point InvertTransformPoint(Size SourceDimensions, Point TargetPoint);
    Size ResultDimensions(Size SourceDimensions);
    Size SourceDimensions(Size ResultDimensions);
    Rect ResultCropping(Size SourceDimensions, Rect InCropping);
    BitmapSource Apply(BitmapSource SourceImage);
  }


  public interface IImageOperatorManager
{
    IImageOperator GetImageOperator(OperatorId id);
    System.Guid WPFEngineGuid { get; }
    System.Guid RTFX2CPUEngineGuid { get; }
  }

  #region IImageOperator

  public interface IImageOperator: INotifyPropertyChanged,IPublicInterface
  {
    OperatorId ID { get; }
    string OperatorName { get; }
    bool IsActive { get; }
    bool IsUserDisabled { get; set; }

    void Reset();
    IImageOperator Clone();
    
    System.Xml.XmlElement ToXML(System.Xml.XmlDocument doc);
    bool FromXML(System.Xml.XmlElement xml);
  }
  #endregion

  #region ImageOperatorIDList

  public class ImageOperatorIDList : List<OperatorId>
  {
    public ImageOperatorIDList()
    {
    }

  }

  #endregion

  #region IImageOperatorParameters
public interface IImageOperatorParameters
  {
    ValuePropertyBag Parameters { get; }
    ImageOperatorEditFlags EditFlags { get;  }
  }

  
  /// <summary>
  /// The editing behavioor of this image operator.
  /// </summary>
  [Flags]
  public enum ImageOperatorEditFlags
  {
    None = 0,
    /// <summary> If set, the renderer optimzes the preview speed by rendering at half of preview resolution </summary>
    OptimzePreviewForSpeed = 0x1,
    /// <summary>If set, the op is not threadable</summary>
    NoThreading = 0x02,
  };

  #endregion

  #region ImageOperations

  public class ImageOperations: ObservableCollection<IImageOperator>
  {
    public ImageOperations()
    {
    }

    public ImageOperations Clone()
    {
      ImageOperations ops = new ImageOperations();
      foreach (IImageOperator op in this)
      {
        ops.Add(op.Clone());
      }

      return ops;
    }

    /// <summary>
    /// Determine if rtfx operator is in the list
    /// </summary>
    public virtual bool HasRtFX()
    {
        for (int i = 0; i < this.Count; i++)
        {
            if (this[i] is RTFxImageOperator)
            {
                return true;
            }
        }
        return false;
    }
    public ImageOperations CreateExtractedNonGeoProcessing()
    {
      ImageOperations ops = new ImageOperations();

      for (int i = 0;i < this.Count; i++)
      {
        if (!(this[i] is IImageGeometryOperator) && this[i].IsActive) ops.Add(this[i]);
      }
      return ops;
    }

    /// <summary>
    /// This function selects image operators either before or after any geometry operator
    /// </summary>
    /// <param name="beforegeo">indicate whether to select image operators before or after the geo operators</param>
    public ImageOperations CreateExtractedNonGeoProcessing(bool beforegeo)
    {
        ImageOperations ops = new ImageOperations();
        bool foundGeoOp = false;
      for (int i = 0; i < this.Count; i++)
      {
          var op = this[i];

          foundGeoOp |= op is IImageGeometryOperator;

          if (!(op is IImageGeometryOperator) && op.IsActive && (foundGeoOp ^ beforegeo))
          {
          ops.Add(this[i]);
        }
      }
      return ops;
    }

    /// <summary>
    /// this is a variation that creates nongeo ops that match the optimzePreview setting
    /// </summary>
    public ImageOperations CreateExtractedNonGeoProcessing(bool beforegeo, bool bOptimzePreview)
    {
      var orgImageOps = CreateExtractedNonGeoProcessing(beforegeo);

      var resultImageOps = new ImageOperations();

      foreach (var imageOperator in orgImageOps)
      {
        // Parameters comes in as IImageOperatorParameters for big part of the image operators.
        bool optimizePreview = false;
        if (imageOperator is IImageOperatorParameters && (imageOperator as IImageOperatorParameters).EditFlags.HasFlag(ImageOperatorEditFlags.OptimzePreviewForSpeed))
        {
            optimizePreview = true;
        }

        if (optimizePreview == bOptimzePreview)
        {
          resultImageOps.Add(imageOperator);
        }
      }

      return resultImageOps;
    }


    public ImageOperations CreateExtractedGeoProcessing()
    {
      ImageOperations ops = new ImageOperations();
      for (int i = 0; i < this.Count; i++)
      {
        if (this[i] is IImageGeometryOperator && this[i].IsActive && !this[i].IsUserDisabled)
        {
          ops.Add(this[i]);
        }
      }
      return ops;
    }

    /// <summary>
    /// Get the index in the map op of the last instnace of the operator indicated by id
    /// </summary>
    public virtual int GetLatestInstanceIndex(OperatorId id)
    {
      int latestIndex = -1;
      int i = 0;
      foreach (IImageOperator op in this)
      {
        if (op.ID.Equals(id))
        {
          latestIndex = i;
        }

        i++;
      }
      return latestIndex;
    }

    /// <summary>
    /// Get the index in the map op of the last instnace of the operator indicated by T
    /// </summary>
    public virtual int GetLatestInstanceIndex<T>()
    {
      int latestIndex = -1;
      for (int i = 0; i < this.Count; i++)
      {
        if (this[i] is T)
        {
          latestIndex = i;
        }
      }
      return latestIndex;
    }

    /// <summary>
    /// Clones the last instance of the operator indicated by T, or creates a new one if there is none.
    /// </summary>
    public T CloneLatestInstance<T>() where T : IImageOperator, new()
    {
      int latestIndex = GetLatestInstanceIndex<T>();
      if (latestIndex == -1)
        return new T();

      return (T)(this[latestIndex].Clone());
    }

    /// <summary>
    /// Clones the last instance of the operator with the id of op, or creates a new one if there is none.
    /// </summary>
    public IImageOperator CloneLatestInstance(IImageOperator op)
    {
      int latestIndex = GetLatestInstanceIndex(op.ID);
      if (latestIndex == -1)
        return (IImageOperator)Activator.CreateInstance(op.GetType());

      return this[latestIndex].Clone();
    }

    /// <summary>
    /// Removes any ImageOperator from the list that appears in l
    /// </summary>
    public virtual void RemoveOperations(ImageOperatorIDList l)
    {
      if (l == null)
        return;

      for (int i = Count - 1; i >= 0; i--)
      {
        IImageOperator op = this[i];

        if (l.Contains(op.ID))
        {
          RemoveAt(i);
        }
      }
    }

    protected void SetOperatorIDIntoXML(OperatorId id, System.Xml.XmlElement e, System.Xml.XmlDocument doc)
    {
      XmlAttribute xa = doc.CreateAttribute("EngineID");
      xa.Value = id.Engine.ToString();
      e.Attributes.Append(xa);

      xa = doc.CreateAttribute("OperatorID");
      xa.Value = id.Operator.ToString();
      e.Attributes.Append(xa);

      xa = doc.CreateAttribute("UIID");
      xa.Value = id.UI.ToString();
      e.Attributes.Append(xa);
    }

    protected OperatorId GetOperatorIDFromXML(System.Xml.XmlElement e)
    {
      try
      {
        Guid EngineID = new Guid(e.GetAttribute("EngineID"));
        Guid OperatorID = new Guid(e.GetAttribute("OperatorID"));
        Guid UIID = new Guid(e.GetAttribute("UIID"));

        return new OperatorId(EngineID, OperatorID, UIID);
      }
      catch (Exception xe)
      {
        ResDebug.wPrintf(RD.User, RD.Error, "HistoryImageOperations.GetOperatorIDFromXML error reading Operator ID " + xe.Message + "\n");
      }

      return new OperatorId();
    }

    public override string ToString()
    {
      return ToString(0.0);
    }

    //----------------------------------------------------------------
    public string ToString(double version)
    {
      System.Xml.XmlDocument doc = new XmlDocument();

      XmlElement top = doc.CreateElement("ImageOperatorList");
      top.SetAttribute("Version", System.Xml.XmlConvert.ToString(version));

      XmlElement ops = doc.CreateElement("Operators");

      foreach (IImageOperator io in this)
      {
        if (io.IsActive)
        {
          XmlElement op = doc.CreateElement("Operator");
          SetOperatorIDIntoXML(io.ID, op, doc);

          XmlElement pb = io.ToXML(doc);

          if (pb != null)
          {
            op.AppendChild(pb);
          }

          ops.AppendChild(op);
        }
      }
      top.AppendChild(ops);

      doc.AppendChild(top);

      StringBuilder sb = new StringBuilder();
      XmlWriter wr = XmlWriter.Create(sb);
      doc.Save(wr);
      wr.Close();

      return sb.ToString();
    }

    //----------------------------------------------------------------
    public virtual bool FromString(string s, double version)
    {
      XmlDocument doc = new XmlDocument();
      try
      {
        doc.LoadXml(s);
      }
      catch (System.Xml.XmlException e)
      {
        ResDebug.wPrintf(RD.User, RD.Error, "HistoryImageOperations.FromString Exception " + e.Message + "\n");
        return false;
      }


      XmlElement top = doc.DocumentElement;
      if (top == null || top.Name != "ImageOperatorList")
      {
        return false;
      }


      double v = 0.0;
      if (top.HasAttribute("Version"))
      {
        v = System.Xml.XmlConvert.ToDouble(top.GetAttribute("Version"));
      }


      if (version != v)
      {
        return false;
      }

      Clear();

      XmlElement ops = top["Operators"];

      IImageOperatorManager mgr = ClassTypeImplementingInterface.CreateInstance<IImageOperatorManager>();

      if (mgr != null && ops != null)
      {
        XmlNodeList opsList = ops.GetElementsByTagName("Operator");

        foreach (XmlElement s2 in opsList)
        {

          OperatorId id = GetOperatorIDFromXML(s2);

          if (!id.IsEmpty)
          {
            IImageOperator op = mgr.GetImageOperator(id);

            if (op != null)
            {
              if (op.FromXML(s2))
              {
                Add(op);
              }
            }
          }
        }
      }

      return true;
    }

    //----------------------------------------------------------------
    public static bool SaveAsBitmap(string name, BitmapSource bs)
    {
      try
      {
        FileStream s = new FileStream(name, System.IO.FileMode.Create);

        System.Windows.Media.Imaging.BmpBitmapEncoder be = new
        System.Windows.Media.Imaging.BmpBitmapEncoder();

        be.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bs));
        be.Save(s);
        s.Close();
      }
      catch (System.Exception e)
      {
        System.Console.WriteLine("SaveAsBitmap failed: " + e.Message);
        return false;
      }

      return true;
    }

  }

  #endregion

  #region ImageOperatorManager

  public class ImageOperatorManager: IImageOperatorManager, IPublicInterface
  {
    #region IPublicInterface Members

    public string Description
    {
      get { return ("ImageOperationManager"); }
    }

    #endregion

    static Dictionary<OperatorId, Type> EffectTypeDictionary = new Dictionary<OperatorId, Type>();

    //----------------------------------------------------------------
    public IImageOperator GetImageOperator(OperatorId id)
    {
      if (EffectTypeDictionary.ContainsKey(id))
      {
        Type t = EffectTypeDictionary[id];
        return (IImageOperator)Activator.CreateInstance(t);
      }
      else //try again, those may be new ones
      {
        RebuildDictionary();

        if (EffectTypeDictionary.ContainsKey(id))
        {
          Type t = EffectTypeDictionary[id];

          return (IImageOperator)Activator.CreateInstance(t);
        }
      }
      return null;
    }

    //----------------------------------------------------------------
    public Guid WPFEngineGuid
    {
      get
      {
        return _WPFEngineGuid;
      }
    }

    //----------------------------------------------------------------
    public Guid RTFX2CPUEngineGuid
    {
      get
      {
        return _RTFX2CPUEngineGuid;
      }
    }

    internal static Guid _WPFEngineGuid
    {
      get
      {
        return new Guid("9B795356-6C38-4991-A450-29420B5F4E84");
      }
    }

    internal static Guid _RTFX2CPUEngineGuid
    {
      get
      {
        return new Guid("35E7CE00-4872-11d0-90C3-0000E8CE8250");
      }
    }

    internal static Guid _RTFX1UIGuid
    {
      get
      {
        return new Guid("00000000-0000-0000-0000-000000000001");
      }
    }

    //----------------------------------------------------------------
    //clear dictionary
    internal static void ClearDictionary()
    {
      EffectTypeDictionary.Clear();
    }

    //----------------------------------------------------------------
    private void RebuildDictionary()
    {
      EffectTypeDictionary.Clear();

      IList<Type> l;

      ClassTypeImplementingInterface.Find<IImageOperator>(out l);

      if (l == null || l.Count == 0)
      {
        return;
      }

      foreach (Type t in l)
      {
        IImageOperator io = (IImageOperator)Activator.CreateInstance(t);

        EffectTypeDictionary.Add(io.ID, t);
      }
    }
  }
  #endregion

  #region ImageBlackAndWhite

  public class ImageBlackAndWhite : RTFxImageOperator
  {
    public ImageBlackAndWhite()
    {
      _RTFxID = new OperatorId(ImageOperatorManager._RTFX2CPUEngineGuid, new Guid("0AF6AC13-0CC3-48d2-B780-AC201E762E81"), ImageOperatorManager._RTFX1UIGuid);
      _MD = GetRTFxEffect();
    }

    public override string OperatorName
    {
      get
      {
        return UserGeoOperationsStrings.Item("UserOperationsBlackAndWhiteName");
      }
    }

    public override ModuleDef GetRTFxEffect()
    {
      if (_MD == null)
      {

        _MD = new ModuleDef(_RTFxID, ModuleDef.V1PluginPath + "StudioXML/Studio Plus RTFX", "BlackAndWhite-CPU.xml");

        if (_MD != null)
        {
          _MD.AllowKeyFrames(false);
          _MD.SetValue(0, 100.0);
        }
      }
      return _MD;
    }

  }
  #endregion

  #region ImageSepia

  public class ImageSepia : RTFxImageOperator
  {
    public ImageSepia()
    {
      _RTFxID = new OperatorId(ImageOperatorManager._RTFX2CPUEngineGuid, new Guid("6A0525C8-CF1C-4976-9975-4C765A246EF7"), ImageOperatorManager._RTFX1UIGuid);
      _MD = GetRTFxEffect();
    }

    public override string OperatorName
    {
      get
      {
        return UserGeoOperationsStrings.Item("UserOperationsSepiaName");
      }
    }

    public override ModuleDef GetRTFxEffect()
    {
      if (_MD == null)
      {

        _MD = new ModuleDef(_RTFxID, ModuleDef.V1PluginPath + "StudioXML/Studio Plus RTFX", "Sepia-CPU.xml");

        if (_MD != null)
        {
          _MD.AllowKeyFrames(false);
        }
      }
      return _MD;
    }

  }
  #endregion

  #region ImageDreamGlow

  public class ImageDreamGlow : RTFxImageOperator
  {
    public ImageDreamGlow()
    {
      _RTFxID = new OperatorId(ImageOperatorManager._RTFX2CPUEngineGuid, new Guid("2DC23B55-DCF2-4107-B7FE-6B30452AA741"), ImageOperatorManager._RTFX1UIGuid);

      _MD = GetRTFxEffect();
    }

    public override string OperatorName
    {
      get
      {
        return UserGeoOperationsStrings.Item("UserOperationsDreamGlowName");
      }
    }

    public override ModuleDef GetRTFxEffect()
    {
      if (_MD == null)
      {

        _MD = new ModuleDef(_RTFxID, ModuleDef.V1PluginPath + "StudioXML/Free with Registration", "NewBlueDreamGlow.xml");

        if (_MD != null)
        {
          _MD.AllowKeyFrames(false);
          _MD.SetValue(0, 100.0);
        }
      }
      return _MD;
    }
  }
  #endregion

  #region ImageSharpness

  public class ImageSharpness : RTFxImageOperator
  {
    public ImageSharpness()
    {
      _RTFxID = new OperatorId(ImageOperatorManager._RTFX2CPUEngineGuid, new Guid("8f5b33b6-5f78-4346-ba52-b5b9cc8f03c2"), ImageOperatorManager._RTFX1UIGuid);

      _MD = GetRTFxEffect();
    }

    public override string OperatorName
    {
      get
      {
        return UserGeoOperationsStrings.Item("UserOperationsSharpnessName");
      }
    }

    public override ModuleDef GetRTFxEffect()
    {
      if (_MD == null)
      {
        _MD = new ModuleDef(_RTFxID, ModuleDef.V1PluginPath + "StudioXML/RTFX Volume 1", "Sharpen-CPU.xml");

        if (_MD != null)
        {
          _MD.AllowKeyFrames(false);
        }
      }
      return _MD;
    }

  }
  #endregion

  #region ImageBlur


  public class ImageBlur : RTFxImageOperator
  {
    public ImageBlur()
    {
      _RTFxID = new OperatorId(ImageOperatorManager._RTFX2CPUEngineGuid, new Guid("44cb2252-2f35-4489-b769-ca7da0f3699f"), ImageOperatorManager._RTFX1UIGuid);

      _MD = GetRTFxEffect();
    }

    public override string OperatorName
    {
      get
      {
        return UserGeoOperationsStrings.Item("UserOperationsBlurName");
      }
    }

    public override ModuleDef GetRTFxEffect()
    {
      if (_MD == null)
      {

        _MD = new ModuleDef(_RTFxID, ModuleDef.V1PluginPath + "StudioXML/Studio Plus RTFX", "Blur-CPU.xml");

        if (_MD != null)
        {
          _MD.AllowKeyFrames(false);
        }
      }
      return _MD;
    }

  }
  #endregion

  #region ImageBorder

  public class ImageBorder : RTFxImageOperator
  {
    public ImageBorder()
    {
      _RTFxID = new OperatorId(ImageOperatorManager._RTFX2CPUEngineGuid, new Guid("48c61578-ba3d-1488-c466-78ed2176e421"), ImageOperatorManager._RTFX1UIGuid);
      _MD = GetRTFxEffect();

    }

    public override string OperatorName
    {
      get
      {
        return UserGeoOperationsStrings.Item("UserOperationsBorderName");
      }
    }

    public override ImageOperatorEditFlags EditFlags
    {
      get
      {
        //Border needs to do the geo outside the frame, as borders are crisp lines, it will break
        //the dissolve/smoothing method.
        return default(ImageOperatorEditFlags);
      }
    }
    

    //----------------------------------------------------------------
    public override ModuleDef GetRTFxEffect()
    {
      if (_MD == null)
      {
        _MD = new ModuleDef(_RTFxID, ModuleDef.V1PluginPath + @"LiquidXML/FX2D", "FX2D.xml");

        if (_MD != null)
        {
          _MD.AllowKeyFrames(false);
        }
      }
      return _MD;
    }
  }

  #endregion
}
