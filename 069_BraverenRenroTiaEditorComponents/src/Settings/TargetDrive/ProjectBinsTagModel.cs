/*
 * Holds no state of its own. It exposes a fixed Description string and passes Initialize and
 * Shutdown straight to the Model base class, so its behaviour otherwise comes from that base.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive
{
    public class ProjectBinsTagModel : Model, IProjectBinsTagModel
    {
        public ProjectBinsTagModel()
        {
            
        }

        public string Description
        {
            get { return "Project Bins Tag Model"; }
        }

        public override bool Shutdown()
        {
            return base.Shutdown();
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }
    }
}
