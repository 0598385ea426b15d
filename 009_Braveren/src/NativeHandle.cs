/*
 * Owns a pointer to an engine XML object and releases it on Dispose. The pointer is also exposed
 * through an implicit conversion, op_MemberSelection and Obj.
 */
using Braveren.TaltaNia;
using Braveren.AppFramework;
using System;
using System.Runtime.CompilerServices;

public unsafe class NativeHandle : CDisposableInstance, IDisposable
{
   private unsafe vfcore.CXMLObject* _t;

   private unsafe void ReleaseObject()
   {
      DisposableInstanceTracker.RemoveInstance(this);
      // Clearing the field before the release means a repeated Dispose finds null and releases
      // nothing twice.
      vfcore.CXMLObject* pPtr = _t;
      _t = null;
      if (pPtr != null)
      {
         CHandlerCheckPoint.mfd((vfcore.CHandler*)pPtr);
         CMemory.delete(pPtr, 8);
      }
      System.GC.KeepAlive(this);
   }

   protected virtual void Dispose(bool disposing)
   {
      ReleaseObject();
   }

   public void Dispose()
   {
      Dispose(true);
      System.GC.SuppressFinalize(this);
   }

   [SpecialName]
   public unsafe NativeHandle op_Assign(vfcore.CXMLObject* pT)
   {
      CHandlerCheckPoint.mhd(_t, pT);
      System.GC.KeepAlive(this);
      return this;
   }

   [SpecialName]
   public unsafe static vfcore.CXMLObject* op_MemberSelection(NativeHandle Ptr)
   {
      return Ptr._t;
   }

   public unsafe static implicit operator vfcore.CXMLObject*(NativeHandle Ptr)
   {
      return Ptr._t;
   }

   public unsafe vfcore.CXMLObject* Obj()
   {
      return _t;
   }
}
