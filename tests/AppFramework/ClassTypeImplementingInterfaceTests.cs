/*
 * Checks the registry of classes published for an interface: Find fails before anything is
 * published, lists each class once in the order it was published, and CreateInstance builds the
 * class published last.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Xunit;

namespace Tests.AppFramework
{
    public class ClassTypeImplementingInterfaceTests
    {
        private interface IOperator
        {
        }

        private class First : IOperator
        {
        }

        private class Second : IOperator
        {
        }

        [Fact]
        public void EveryPublishedClassIsListedAndTheLatestIsCreated()
        {
            IList<Type> none;
            Assert.False(ClassTypeImplementingInterface.Find<IOperator>(out none));

            ClassTypeImplementingInterface.Publish<IOperator>(typeof(First));
            ClassTypeImplementingInterface.Publish<IOperator>(typeof(Second));
            // Publishing Second again must neither list it twice nor move it from its first
            // position.
            ClassTypeImplementingInterface.Publish<IOperator>(typeof(Second));

            IList<Type> all;
            Assert.True(ClassTypeImplementingInterface.Find<IOperator>(out all));
            Assert.Equal(new[] { typeof(First), typeof(Second) }, all);
            Assert.IsType<Second>(ClassTypeImplementingInterface.CreateInstance<IOperator>());
        }
    }
}
