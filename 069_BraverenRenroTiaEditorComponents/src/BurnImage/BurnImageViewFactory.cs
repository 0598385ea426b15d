using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.BurnImage
{
	/// <summary>
	/// Creates a model gui instance
	/// </summary>
	public class BurnImageViewFactory : IViewFactory
	{
		#region IViewFactory Members
		/// <summary>
		/// Creates a view instance based on the type and hint parameter of the passed in model 
		/// </summary>
		public IView Create(IModel model, MvViewHint hint)
		{
			return new BurnImageView();
		}

		/// <summary>
		/// Grades every view based on the type of the model passed in 
		/// </summary>
		public MvRanking GetRanking(IModel model, MvViewHint hint)
		{
			var modelType = model.GetType();
			// Only BurnImageModel and types derived from it get a view here. Every other model is
			// ranked Zero.
			return !typeof(BurnImageModel).IsAssignableFrom(modelType) ? MvRanking.Zero : MvRanking.Perfect;
		}
		#endregion
	}
}
