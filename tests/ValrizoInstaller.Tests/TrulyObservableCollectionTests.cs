using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Valrizo.ValrizoInstaller.MVVM;
using Xunit;

namespace Valrizo.ValrizoInstaller.Tests
{
    public sealed class TrulyObservableCollectionTests
    {
        private sealed class Item : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public void Change() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
        }

        [Fact]
        public void AnItemEdit_IsAReplaceAtItsIndex_UntilTheItemIsRemovedOrCleared()
        {
            var first = new Item();
            var second = new Item();
            var third = new Item();
            var collection = new TrulyObservableCollection<Item>(new[] { first, second, third });
            var raised = new List<NotifyCollectionChangedEventArgs>();
            collection.CollectionChanged += (_, e) => raised.Add(e);

            second.Change();
            var replace = Assert.Single(raised);
            Assert.Equal((NotifyCollectionChangedAction.Replace, 1), (replace.Action, replace.NewStartingIndex));

            collection.Remove(first);
            collection.Clear();
            raised.Clear();
            first.Change();
            second.Change();
            third.Change();

            Assert.Empty(raised);
        }
    }
}
