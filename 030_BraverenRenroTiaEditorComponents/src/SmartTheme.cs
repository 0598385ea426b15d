using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Smart
{
  /// <summary>
  /// Transformer excerpt.
  /// </summary>
  public class SmartTheme
  {
    /// <summary>
    /// ID, Title and Description are read from this operator on every access, so they always
    /// reflect its current values. If it is null, those getters throw NullReferenceException.
    /// </summary>
    private readonly IOperatorTypeDescription _transformer;

    /// <summary>
    /// Number of theme for keyboard shortcuts.
    /// </summary>
    public int Number
    {
      get;
      private set;
    }

    /// <summary>
    /// Theme operator id. Public for binding.
    /// </summary>
    public OperatorId ID
    {
      get
      {
        return _transformer.ID;
      }
    }

    /// <summary>
    /// Theme title. Public for binding.
    /// </summary>
    public string Title
    {
      get
      {
        return _transformer.name;
      }
    }

    /// <summary>
    /// Theme description. Public for binding.
    /// </summary>
    public string Description
    {
      get
      {
        return _transformer.description;
      }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="number">Number of theme for keyboard shortcuts</param>
    /// <param name="transformer">Operator</param>
    public SmartTheme(
      int number,
      IOperatorTypeDescription transformer)
    {
      // Used as the theme's keyboard shortcut number; the constructor does not check its range.
      Number = number;
      _transformer = transformer;
    }
  }
}
