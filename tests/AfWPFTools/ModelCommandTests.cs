/*
 * Checks that ModelCommand runs its action only while its predicate allows it, counts as
 * executable when built without a predicate, and raises CanExecuteChanged on request; also checks
 * how StateModelCommand maps IntState to State.
 */
using Braveren.AppFramework.WPF;
using Xunit;

namespace Tests.AfWPFTools
{
    public class ModelCommandTests
    {
        [Fact]
        public void ExecuteRunsOnlyWhenTheModelAllowsIt()
        {
            bool allowed = false;
            object ran = null;
            // The predicate reads the captured local, so setting allowed later changes the answer
            // without building a new command.
            ModelCommand command = new ModelCommand(p => ran = p, p => allowed);

            command.Execute("a");
            Assert.Null(ran);

            allowed = true;
            Assert.True(command.CanExecute(null));
            command.Execute("b");
            Assert.Equal("b", ran);
        }

        [Fact]
        public void OnCanExecuteChangedTellsTheBoundControls()
        {
            ModelCommand command = new ModelCommand(p => { });
            int told = 0;
            command.CanExecuteChanged += delegate { told++; };

            command.OnCanExecuteChanged();

            Assert.Equal(1, told);
            Assert.True(command.CanExecute(null));
        }

        [Fact]
        public void StateIsOnOnlyForAPositiveIntState()
        {
            // The command starts with IntState -1 and must report State off, because only a
            // positive value counts as on; setting State to false then writes 0 back.
            StateModelCommand command = new StateModelCommand(p => { }, null, -1);
            Assert.False(command.State);

            command.IntState = 2;
            Assert.True(command.State);

            command.State = false;
            Assert.Equal(0, command.IntState);
        }
    }
}
