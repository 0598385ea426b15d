/*
 * Immutable timeline item that holds a start time, a duration, an id and a clip index, all set
 * once by the constructor and exposed through read-only virtual properties.
 */
using Braveren.TaltaNia;

/// <summary>
/// CStoryItem
/// </summary>
public class CStoryItem : IStoryItem
{
   public CStoryItem(MTime start, MTime duration, uint id, uint clipIndex)
   {
      _start = start;
      _duration = duration;
      _id = id;
      _clipIndex = clipIndex;
   }

   public virtual MTime Start
   {
      get
      {
         return _start;
      }
   }

   public virtual MTime Duration
   {
      get
      {
         return _duration;
      }
   }

   public virtual uint Id
   {
      get
      {
         return _id;
      }
   }

   public virtual uint ClipIndex
   {
      get
      {
         return _clipIndex;
      }
   }

   private MTime _start;
   private MTime _duration;
   private uint _id;
   /// <summary>
   /// The zero initializer is always replaced, because the only constructor assigns this field.
   /// </summary>
   private uint _clipIndex = 0;
}
