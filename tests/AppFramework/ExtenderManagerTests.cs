using System;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.AppFramework
{
    /// <summary>
    /// Runs with the engine tests, one at a time, because the parts it joins publish the services
    /// those tests use; the parts are not shut down, so the services stay for them.
    /// </summary>
    [Collection("EngineNative")]
    public class ExtenderManagerTests
    {
        [Fact]
        public void PartsAreInitialisedAfterWhatTheyDependOn()
        {
            // The content analysis part is named first, but depends on the ISystem that the
            // system part publishes, so it has to run second.
            WithoutSystem(() =>
            {
                ExtenderManager manager = new ExtenderManager();
                manager.Pattern = "S_ContentAnalysis.dll, S_SystemN.dll";

                Assert.Equal(ExtenderRegistration.Error.NoError, manager.Initialize(true));
                Assert.NotNull(PublicInterface.Get<ISystem>());
                Assert.NotNull(PublicInterface.Get<IContentAnalysisService>());
            });
        }

        [Fact]
        public void MissingDependencyIsReportedAsInterfaceNotFound()
        {
            WithoutSystem(() =>
            {
                ExtenderManager manager = new ExtenderManager();
                manager.Pattern = "S_ContentAnalysis.dll";
                Assert.Equal(ExtenderRegistration.Error.InterfaceNotFound, manager.Initialize(true));
            });
        }

        private static void WithoutSystem(Action test)
        {
            ISystem published = PublicInterface.Get<ISystem>();
            PublicInterface.Revoke(published);
            try
            {
                test();
            }
            finally
            {
                if (published != null)
                {
                    PublicInterface.Publish(published);
                }
            }
        }
    }
}
