using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Braveren.TaltaNia;
using SourceCategories = Braveren.TaltaNia.SourceCategories;
using Braveren.TaltaNia.AssetDb;

internal partial class CMediaObject
{
  // The engine media object's values: the file, and the categories and stream it was opened as.
  private readonly string _targetPath;
  private readonly SourceCategories _category;
  private readonly uint _stream;

  /// <summary>
  /// A media object of a file; a non-empty media guid names the asset database record it came from.
  /// </summary>
  public CMediaObject(string targetPath, Guid mediaGuid, SourceCategories category, uint stream)
  {
    _cpiNGMediaObject = new NativeObjectHandle2();
    _targetPath = targetPath;
    _mediaGuid = mediaGuid;
    _category = category;
    _stream = stream;
  }

  public virtual string TargetPath { get { return _targetPath; } }

  /// <summary>
  /// The codec the asset database noted for the record; empty for a file without one.
  /// </summary>
  public virtual string CodecName
  {
    get
    {
      DbFileRecord record = GetRecord();
      return record == null || record.VideoCodec == null ? string.Empty : record.VideoCodec;
    }
  }

  public virtual SourceCategories Category { get { return _category; } }

  public virtual uint Stream { get { return _stream; } }

  /// <summary>
  /// The record's duration; unassigned for a file without one (the stand-in engine reads no stream headers).
  /// </summary>
  public virtual MTime Duration
  {
    get
    {
      DbFileRecord record = GetRecord();
      return record == null ? MTime.Unassigned : record.Duration;
    }
  }

  /// <summary>
  /// A file opens as one stream.
  /// </summary>
  public virtual uint Streams { get { return 1; } }

  /// <summary>
  /// A file opens whole: it is split for no use.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  public virtual bool QuerySplit(MediaSplitType splitType)
  {
    return false;
  }

  /// <summary>
  /// The hash of the file's length and whole content; empty when it cannot be read.
  /// </summary>
  public virtual Guid Crc { get { return Hash(long.MaxValue); } }

  /// <summary>
  /// The hash of the file's length and first 64 KiB.
  /// </summary>
  public virtual Guid QuickCrc { get { return Hash(0x10000); } }

  /// <summary>
  /// Locked when the codec feature its format needs is not active; with showDialog the program is
  /// first asked to activate it.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  public virtual bool IsLocked([MarshalAs(UnmanagedType.U1)] bool showDialog)
  {
    int feature = NativeMediaFormats.GetFeature(_targetPath);
    return feature >= 0 && !Module1.IsFeatureActive((uint)feature, showDialog);
  }

  /// <summary>
  /// The metadata of a category as an element named after it; the stand-in engine reads no
  /// stream headers, so the element is empty.
  /// </summary>
  public virtual string GetInfo(MediaMetaDataCategory mdCat)
  {
    return "<" + mdCat.ToString() + " />";
  }

  /// <summary>
  /// The file, and at full detail its codec when one is known, as Prop elements.
  /// </summary>
  public virtual string GetDisplayInfoXml(DisplayInfoDetailLevel level)
  {
    string xml = "<Prop Name=\"File\"><![CDATA[" + Path.GetFileName(_targetPath) + "]]></Prop>";
    string codec = CodecName;
    if (level == DisplayInfoDetailLevel.Full && codec.Length != 0)
    {
      xml += "<Prop Name=\"Codec\"><![CDATA[" + codec + "]]></Prop>";
    }
    return xml;
  }

  private DbFileRecord GetRecord()
  {
    return _mediaGuid == Guid.Empty ? null : DocumentManager.GetFileRecord(_mediaGuid);
  }

  private Guid Hash(long maxBytes)
  {
    try
    {
      using (FileStream stream = File.OpenRead(_targetPath))
      using (MD5 md5 = MD5.Create())
      {
        byte[] length = BitConverter.GetBytes(stream.Length);
        md5.TransformBlock(length, 0, length.Length, null, 0);
        byte[] buffer = new byte[0x10000];
        long left = maxBytes;
        int read;
        while (left > 0 && (read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
        {
          md5.TransformBlock(buffer, 0, read, null, 0);
          left -= read;
        }
        md5.TransformFinalBlock(buffer, 0, 0);
        return new Guid(md5.Hash);
      }
    }
    catch (IOException)
    {
      return Guid.Empty;
    }
    catch (UnauthorizedAccessException)
    {
      return Guid.Empty;
    }
  }
}
