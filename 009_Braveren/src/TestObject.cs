/*
 * Named object that the weak list test adds, removes and looks up.
 */
using Braveren.AppFramework;

internal class TestObject
{
  public string Name;

  public TestObject(string name)
  {
    Name = name;
  }
}
