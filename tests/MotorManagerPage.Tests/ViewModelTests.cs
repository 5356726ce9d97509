/*
 * Tests view-model rules through public members only. NumericParameter clamps Value to
 * MinValue..MaxValue. BlackBoxViewModel's ShowCommand shows one named grid, and choosing another
 * Selected_EstDev empties all shown fault data. UpgradeViewModel keeps IsSelectAll in step with
 * the row check boxes. Both view models come from ContainerFixture with an event aggregator, as in
 * the program, and each test resolves its own, so no state passes between tests.
 */
using System.Collections.ObjectModel;
using MotorManagerPage.Model;
using MotorManagerPage.Models;
using MotorManagerPage.ViewModels;
using Xunit;

namespace MotorManagerPage.Tests
{
    public class NumericParameterTests
    {
        [Fact]
        public void ValueIsClampedToItsBounds()
        {
            // The bounds are set by the initializer before Value, so each assignment is clamped to
            // 10..20: 5 becomes 10, 25 becomes 20, and 15 stays as it is.
            var parameter = new NumericParameter { MinValue = 10, MaxValue = 20 };
            parameter.Value = 5;
            Assert.Equal(10, parameter.Value);
            parameter.Value = 25;
            Assert.Equal(20, parameter.Value);
            parameter.Value = 15;
            Assert.Equal(15, parameter.Value);
        }
    }

    public class BlackBoxViewModelTests
    {
        [Fact]
        public void ShowCommandShowsOnlyTheNamedGrid()
        {
            var viewModel = ContainerFixture.Resolve<BlackBoxViewModel>();
            viewModel.ShowCommand.Execute("two");
            Assert.False(viewModel.FirstDataGridIsVisibile);
            Assert.True(viewModel.SecondDataGridIsVisibile);
            Assert.False(viewModel.ThirdDataGridIsVisibile);
            Assert.False(viewModel.FourthDataGridIsVisibile);

            // "five" names no grid, so the visibility from "two" must stay as it was rather than
            // hiding every grid.
            viewModel.ShowCommand.Execute("five");
            Assert.True(viewModel.SecondDataGridIsVisibile);
            Assert.False(viewModel.FirstDataGridIsVisibile);
        }

        [Fact]
        public void ChoosingAnotherEscClearsTheShownData()
        {
            var viewModel = ContainerFixture.Resolve<BlackBoxViewModel>();
            // Every text field and list is filled first, so each can be seen emptied by the
            // selection alone.
            viewModel.EstFaultQty = "3";
            viewModel.EstFaultDate = "1时2分5秒";
            viewModel.FaultRecordList.Add(new FaultRecord());
            viewModel.LastFaultDataList.Add(new LastFaultData());
            viewModel.HistoryFautDataList.Add(new HistoryFaultDataDto());
            viewModel.TabItemOtherESCFaultDataList.Add(new TabItemOtherESCFaultDataDto());

            // Only the selection changes here; it alone must reset both texts to "" and clear all
            // four lists.
            viewModel.Selected_EstDev = new BlackBoxViewModel.EstItem(5, "电调5", 3);

            Assert.Equal("", viewModel.EstFaultQty);
            Assert.Equal("", viewModel.EstFaultDate);
            Assert.Empty(viewModel.FaultRecordList);
            Assert.Empty(viewModel.LastFaultDataList);
            Assert.Empty(viewModel.HistoryFautDataList);
            Assert.Empty(viewModel.TabItemOtherESCFaultDataList);
        }
    }

    public class UpgradeViewModelTests
    {
        /// <summary>
        /// Sets a new UpgradeList holding two rows with IDs 1 and 2; the out parameters let a test
        /// check the very row objects the view model holds.
        /// </summary>
        private static UpgradeViewModel WithRows(out ElectricalUpgrade first, out ElectricalUpgrade second)
        {
            var viewModel = ContainerFixture.Resolve<UpgradeViewModel>();
            first = new ElectricalUpgrade { ID = 1 };
            second = new ElectricalUpgrade { ID = 2 };
            viewModel.UpgradeList = new ObservableCollection<ElectricalUpgrade> { first, second };
            return viewModel;
        }

        [Fact]
        public void SelectAllFollowsTheRows()
        {
            var viewModel = WithRows(out var first, out var second);

            // CheckBoxCommand toggles the row passed. With only the first row checked, IsSelectAll
            // stays false; checking the second makes every row checked and IsSelectAll true;
            // toggling the first again unchecks it and IsSelectAll falls back to false.
            viewModel.CheckBoxCommand.Execute(first);
            Assert.True(first.IsChecked);
            Assert.False(viewModel.IsSelectAll);

            viewModel.CheckBoxCommand.Execute(second);
            Assert.True(viewModel.IsSelectAll);

            viewModel.CheckBoxCommand.Execute(first);
            Assert.False(first.IsChecked);
            Assert.False(viewModel.IsSelectAll);
        }

        [Fact]
        public void SelectAllCommandSetsEveryRow()
        {
            var viewModel = WithRows(out var first, out var second);
            first.IsChecked = true;

            // CheckBoxAllCommand copies IsSelectAll onto every row whatever the rows held before:
            // false clears the checked first row, and true then checks both rows.
            viewModel.IsSelectAll = false;
            viewModel.CheckBoxAllCommand.Execute();
            Assert.False(first.IsChecked);
            Assert.False(second.IsChecked);

            viewModel.IsSelectAll = true;
            viewModel.CheckBoxAllCommand.Execute();
            Assert.True(first.IsChecked);
            Assert.True(second.IsChecked);
        }
    }
}
