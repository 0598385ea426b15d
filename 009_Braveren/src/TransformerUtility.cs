/*
 * Convenience overloads that forward to fuller CreateExportee overloads, passing null for any
 * omitted object path and mark points. Two CreateNGObject guards call _CreateNGObject only when a
 * usable path is given; otherwise they return the fixed code -2147024809.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;

public partial class TransformerUtility
{
  public static unsafe int CreateExportee(uint documentID, uint* puzCollectionIDPath, IUnknown** pExportee, void* markIn, void* markOut)
  {
      // Passes null for the object path and keeps the caller's mark points.
      return CreateExportee(documentID, null, puzCollectionIDPath, pExportee, markIn, markOut);
  }

  public static unsafe int CreateExportee(uint documentID, uint* puzCollectionIDPath, IUnknown** pExportee)
  {
      return CreateExportee(documentID, null, puzCollectionIDPath, pExportee, null, null);
  }

  public static unsafe int CreateExportee(uint documentID, uint* puzObjectPath, uint* puzCollectionIDPath, IUnknown** pExportee)
  {
      return CreateExportee(documentID, puzObjectPath, puzCollectionIDPath, pExportee, null, null);
  }

  public static unsafe int CreateExportee(ID objectId, IUnknown** pExportee)
  {
      return CreateExportee(objectId, pExportee, null, null);
  }

  public static unsafe int CreateExportee(uint documentid, IUnknown** pExportee)
  {
      // A typed null local selects the overload whose second parameter is an ID; a bare null
      // literal could also match the pointer overloads.
      ID map = null;
      return CreateExportee(documentid, map, pExportee, null, null);
  }

  public static unsafe int CreateExportee(Guid dbRecordGuid, [MarshalAs(UnmanagedType.U1)] bool bOriginal, IUnknown** pExportee)
  {
      return CreateExportee(dbRecordGuid, bOriginal, pExportee, null, null);
  }

  public static unsafe int CreateNGObject(uint documentID, uint* puzCollectionIDPath, CPNGObject* cpObj)
    {
        int result;
        // A path counts only if it is non-null and its first 32-bit element is non-zero. For
        // example, a path starting with 0 returns -2147024809 without calling _CreateNGObject.
        if (puzCollectionIDPath != null && *(int*)puzCollectionIDPath != 0)
        {
            result = _CreateNGObject(documentID, null, puzCollectionIDPath, cpObj);
        }
        else
        {
            result = -2147024809;
        }
        return result;
    }

  public static unsafe int CreateNGObject(uint documentID, uint* puzObjectPath, uint* puzCollectionIDPath, CPNGObject* cpObj)
  {
      // Either path is enough. Because && binds tighter than ||, each pointer is null-checked
      // before it is dereferenced.
      if (puzObjectPath != null && *(int*)puzObjectPath != 0 || puzCollectionIDPath != null && *(int*)puzCollectionIDPath != 0)
      {
          return _CreateNGObject(documentID, puzObjectPath, puzCollectionIDPath, cpObj);
      }

      return -2147024809;
  }
}
