using System;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Startup registration of the clip editor components: publishes the player, transport,
    /// preview, effect and transition models and the image operator manager that the editors
    /// create through ClassTypeImplementingInterface, and registers the views of this part (player,
    /// image presenter, transport and preview player views).
    /// </summary>
    internal class ClipEditorComponentsRegistration : ExtenderRegistration
    {
        private static String[] dependon = { "IDocumentManager" };
        private static String[] publish = { "IBasePlayerModel", "ITransportModel", "IPreviewMediaPlayerModel", "IEffectModel", "ITransitionModel", "IImageOperatorManager" };

        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;
            return Error.noError;
        }

        public override Error Init()
        {
            ClassTypeImplementingInterface.Publish<IBasePlayerModel>(typeof(BasePlayerModel));
            ClassTypeImplementingInterface.Publish<ITransportModel>(typeof(TransportModel));
            ClassTypeImplementingInterface.Publish<IPreviewMediaPlayerModel>(typeof(PreviewMediaPlayerModel));
            ClassTypeImplementingInterface.Publish<IEffectModel>(typeof(EffectModel));
            ClassTypeImplementingInterface.Publish<ITransitionModel>(typeof(TransitionModel));
            ClassTypeImplementingInterface.Publish<IImageOperatorManager>(typeof(ImageOperatorManager));

            ModelViewManager.RegisterView(new BasePlayerViewFactory());
            ModelViewManager.RegisterView(new ImagePresenterViewFactory());
            ModelViewManager.RegisterView(new TransportViewFactory());
            ModelViewManager.RegisterView(new PreviewMediaPlayerViewFactory());
            return Error.noError;
        }
    }
}
