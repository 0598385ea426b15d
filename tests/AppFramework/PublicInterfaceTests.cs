/*
 * Checks the process-wide registry of published interfaces. An instance is published under an
 * interface type, read back through the generic, Type and out-parameter lookups, and then revoked.
 * The registry is static, so the test ends by revoking its own instance.
 */
using Braveren.AppFramework;
using Xunit;

namespace Tests.AppFramework
{
    public class PublicInterfaceTests
    {
        public interface IService : IPublicInterface
        {
        }

        private class Service : IService
        {
            public string Description
            {
                get { return "Service"; }
            }
        }

        [Fact]
        public void PublishGetRevoke()
        {
            Service first = new Service();
            PublicInterface.Publish<IService>(first);
            Assert.Same(first, PublicInterface.Get<IService>());
            Assert.Same(first, PublicInterface.Get(typeof(IService)));

            // A later Publish replaces the service; revoking an instance that is not the published
            // one leaves the publication alone.
            Service second = new Service();
            PublicInterface.Publish<IService>(second);
            PublicInterface.Revoke<IService>(first);
            IService found;
            Assert.True(PublicInterface.Get(out found));
            Assert.Same(second, found);

            // Once the published instance is revoked, the generic lookup gives null and the
            // out-parameter form gives false, so callers can test either way.
            PublicInterface.Revoke<IService>(second);
            Assert.Null(PublicInterface.Get<IService>());
            Assert.False(PublicInterface.Get(out found));
        }
    }
}
