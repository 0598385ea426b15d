using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A model of the model/view framework: models form a tree through their nested models.
    /// </summary>
    public interface IModel : INotifyPropertyChanged
    {
        event ModelShuttingDownEventHandler ShuttingDown;

        IModel ParentModel { get; set; }

        IList<IModel> NestedModels { get; }

        bool HasNestedModels { get; }

        void Initialize(MVCInfo info);

        void AddNestedModel(IModel model);

        void RemoveNestedModel(IModel model);

        bool Shutdown();

        IModel FindModel(Type type, bool? recursive);
    }
}
