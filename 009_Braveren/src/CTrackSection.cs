/*
 * Immutable span of a track between a start and an end time, both set once by the constructor.
 */
using Braveren.TaltaNia;

/// <summary>
/// CTrackSection
/// </summary>
public class CTrackSection : ITrackSection
{
   public CTrackSection(MTime start, MTime end)
   {
      _start = start;
      _end = end;
   }

   public virtual MTime Start
   {
      get
      {
         return _start;
      }
   }

   public virtual MTime End
   {
      get
      {
         return _end;
      }
   }

   private MTime _start;
   private MTime _end;
}
