/*
 * Immutable entry for the source selector list: a display name, a Guid and an icon geometry, all
 * fixed at construction and exposed as read-only properties.
 */
using System;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.Export.SourceSelector
{
  public class SourceUIEntity
  {
    public SourceUIEntity(string name, Guid guid, Geometry iconGeometry)
    {
      _name = name;
      _guid = guid;
      _iconGeometry = iconGeometry;
    }

    public string Name { get { return _name; } }
    public Guid Guid { get { return _guid; } }
    public Geometry IconGeometry { get { return _iconGeometry; } }

    private string _name;
    private Guid _guid;
    private Geometry _iconGeometry;
  }
}
