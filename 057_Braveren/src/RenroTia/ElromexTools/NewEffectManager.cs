/*
 * Keeps two fixed tables that map display names to GUIDs, both filled once in the constructor.
 * Each method reports whether a given GUID appears among the values of one table. The lookups
 * ignore the names and scan the values one by one, so their cost grows with the size of the table.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework;
using System.Collections.Concurrent;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.ElromexTools
{
  public class NewEffectManager
  {
    private Dictionary<string, Guid> newEffectMap = new Dictionary<string, Guid>();

    private Dictionary<string, Guid> _mostCommonTransition = new Dictionary<string, Guid>();

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so each name added here must be unique; repeated
    /// GUIDs would not be caught.
    /// </summary>
    public NewEffectManager()
    {
      newEffectMap.Add("Morph Transition", new Guid("7AAF4CB8-0F95-48A8-A0E8-8A7DB8BD1ADB"));
      newEffectMap.Add("Stylization", new Guid("255FE656-6A99-4A57-925C-8A1FC0D44121"));
      newEffectMap.Add("PencilSketch", new Guid("D52A25FF-D724-4FC5-8E19-D08E8B5C35F9"));
      newEffectMap.Add("Oil Painting", new Guid("BF883A4F-3307-4963-8FC7-A3304FAC52AA"));
      newEffectMap.Add("DetailEnhance", new Guid("4F6B7F6E-22CB-4245-896F-E6D6836E9ED3"));
      newEffectMap.Add("Cartoon", new Guid("DAF09ED2-2354-4780-B548-2EF340DFFE8D"));
      newEffectMap.Add("SelectiveColor", new Guid("D1A021B4-8D89-441F-8A58-0D58F6483C5A"));
      newEffectMap.Add("Seamless Transition", new Guid("BF18F9E5-B62D-4C19-8665-FE73ACEDC38A"));

      _mostCommonTransition.Add("Fade to Black", new System.Guid("00000000-a9c0-41d4-b6d5-4b640dfc052c"));
      _mostCommonTransition.Add("Cross Fade", new System.Guid("71BCDF90-9E83-4E6B-B7A6-CAF7DBD60B38"));
    }

    /// <summary>
    /// Returns true at the first value equal to the given GUID, and false only after every value
    /// has been checked.
    /// </summary>
    public bool IsNewEffect(Guid guid)
    {
      foreach (Guid i in newEffectMap.Values)
      {
        if (i.Equals(guid))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Same scan as IsNewEffect, but over the two transition entries only.
    /// </summary>
    public bool IsMostCommonTransition(Guid guid)
    {
      foreach (Guid i in _mostCommonTransition.Values)
      {
        if (i.Equals(guid))
        {
          return true;
        }
      }
      return false;
    }
  }
}
