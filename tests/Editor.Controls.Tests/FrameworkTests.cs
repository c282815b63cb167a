/*
 * Tests the editor framework's building blocks. Documents take their dirty state from undo history
 * and SourceChanged, and raise Saving then Saved around Save; DocumentService reports
 * active-document changes as old/new pairs. Selection sets and OrderedList keep items sorted by
 * their comparer. The service locator resolves registered instances by interface. The two task
 * schedulers limit how many tasks run at once, and FileHelper and CurrencyHelper format sizes and
 * amounts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Calretec;
using Calretec.Common.Helpers;
using Calretec.Core;
using Calretec.Core.Undo;
using Calretec.DesignSurface.ViewModels;
using Calretec.Documents;
using Calretec.Helpers;
using Calretec.ServiceLocation;
using Calretec.Threading;
using Xunit;

namespace Editor.Controls.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// The smallest concrete UndoDocumentBase: it has no view and SaveCore writes nothing, so
        /// the tests see only the base class's dirty tracking and save events.
        /// </summary>
        private sealed class TestDocument : UndoDocumentBase
        {
            public TestDocument(string path) : base(path, false) { }
            public override IDocumentView CreateDefaultView() => null;
            protected override void SaveCore(Stream stream) { }
        }

        [Fact]
        public void AnUndoStepMakesTheDocumentDirtyAndASaveMakesItClean()
        {
            var doc = new TestDocument("/tmp/a.photo");
            int dirtyChanged = 0;
            var events = new List<string>();
            doc.IsDirtyChanged += (s, e) => dirtyChanged++;
            doc.Saving += (s, e) => events.Add("saving");
            doc.Saved += (s, e) => events.Add("saved");

            // Adding one undo unit to the document's undo service is all that is done here, and it
            // must both set IsDirty and raise IsDirtyChanged at least once.
            doc.UndoService.Add(new Holder().Change(0, 1));
            Assert.True(doc.IsDirty);
            Assert.True(dirtyChanged > 0);

            // The undo service is marked clean first; Save must then return true, leave IsDirty
            // false and raise Saving and Saved once each, in that order.
            doc.UndoService.SetClean();
            Assert.True(doc.Save());
            Assert.False(doc.IsDirty);
            Assert.Equal(new[] { "saving", "saved" }, events);
        }

        [Fact]
        public void ASavingHandlerCanCancelTheSave()
        {
            var doc = new TestDocument("x");
            bool saved = false;
            // Cancelling in Saving must make Save return false, skip Saved and keep the dirty
            // state that SourceChanged sets with no undo step.
            doc.Saving += (s, e) => e.Cancel = true;
            doc.Saved += (s, e) => saved = true;
            doc.SourceChanged();

            Assert.False(doc.Save());
            Assert.False(saved);
            Assert.True(doc.IsDirty);
        }

        [Fact]
        public void TheDocumentServiceTracksTheActiveDocument()
        {
            var service = new DocumentService();
            var doc = new TestDocument("x");
            var changes = new List<(IDocument, IDocument)>();
            service.ActiveDocumentChanged += (s, e) => changes.Add((e.OldDocument, e.NewDocument));

            // Opening a document raises no change. Making it active gives (null, doc), and closing
            // the active document gives (doc, null), drops it from Documents and disposes it.
            service.OpenDocument(doc);
            service.ActiveDocument = doc;
            service.CloseDocument(doc);

            Assert.Equal(new[] { ((IDocument)null, (IDocument)doc), (doc, null) }, changes);
            Assert.Empty(service.Documents);
            Assert.True(doc.IsDisposed);
        }
    }

    public class SelectionTests
    {
        private sealed class Naming : ISelectionSetNamingHelper
        {
            public string GetUndoString(object obj) => obj.ToString();
            public string Name => "selection";
        }

        /// <summary>
        /// Default int comparer, so Selection stays in ascending order whatever order the items are
        /// added in.
        /// </summary>
        private static SelectionSet<int, OrderedList<int>> NewSet()
            => new SelectionSet<int, OrderedList<int>>(new Naming(), new SelectionSetStorageProvider<int>(Comparer<int>.Default));

        [Fact]
        public void ChangesKeepTheSelectionOrderedAndRaiseChangingThenChanged()
        {
            var set = NewSet();
            var events = new List<string>();
            // Changing carries the selection about to be applied: ExtendSelection(9) on {2, 5}
            // reports "2,5,9" before Changed.
            set.Changing += (s, e) => events.Add("changing:" + string.Join(",", e.NewSelection));
            set.Changed += (s, e) => events.Add("changed");

            set.SetSelection(5);
            set.ExtendSelection(2);
            set.ExtendSelection(9);
            set.RemoveSelection(9);

            Assert.Equal(new[] { 2, 5 }, set.Selection);
            Assert.Equal(2, set.PrimarySelection);
            Assert.Equal(new[] { "changing:5", "changed", "changing:2,5", "changed", "changing:2,5,9", "changed", "changing:2,5", "changed" }, events);
        }

        [Fact]
        public void RemovingThePrimaryItemPromotesTheFirstAndClearEmptiesIt()
        {
            var set = NewSet();
            // Primary is 3. Removing it leaves {1, 2}, and the first item in order, 1, becomes
            // primary.
            set.SetSelection(new[] { 3, 1, 2 }, 3);
            set.RemoveSelection(3);
            Assert.Equal(1, set.PrimarySelection);

            int changed = 0;
            set.Changed += (s, e) => changed++;
            // The same items and the same primary as now, only listed in another order, so the
            // sorted selection is unchanged and no Changed is raised.
            set.SetSelection(new[] { 2, 1 }, 1);
            Assert.Equal(0, changed);
            // Clearing a non-empty selection raises Changed exactly once.
            set.Clear();
            Assert.True(set.IsEmpty);
            Assert.Equal(1, changed);
        }
    }

    public class OrderedListTests
    {
        [Fact]
        public void AddingThroughTheInterfaceKeepsTheListSorted_AndRejectsAnEqualItem()
        {
            // Used through IOrderedList, so Add must insert in sorted position under ordinal
            // comparison rather than append.
            IOrderedList<string> list = new OrderedList<string>(StringComparer.Ordinal);
            list.Add("m");
            list.Add("b");
            list.Add("x");

            Assert.Equal(new[] { "b", "m", "x" }, list);
            Assert.Equal(1, list.IndexOf("m"));
            Assert.Equal(-1, list.IndexOf("c"));
            // BinarySearch gives the complement of the insertion index for a missing item. "c"
            // would go between "b" at 0 and "m" at 1, so the index is 1 and the result is ~1 (-2),
            // whereas IndexOf gives -1.
            Assert.Equal(~1, list.BinarySearch("c"));
            Assert.False(list.Contains(null));
            // An item equal to one already held is refused with ArgumentException, not stored
            // twice.
            Assert.Throws<ArgumentException>(() => list.Add("b"));
            Assert.True(list.Remove("b"));
            Assert.False(list.Remove("b"));
        }
    }

    public class ServiceLocatorTests
    {
        [Fact]
        public void RegisteredInstancesResolveByTheirInterface()
        {
            var locator = new CalretecServiceLocator();
            var documents = new DocumentService();
            locator.RegisterInstance<IDocumentService>(documents);
            // ServiceLocator.Current is taken from this static provider, so the locator set here
            // is the one the whole test process sees afterwards.
            ServiceLocator.SetLocatorProvider(() => locator);

            Assert.Same(documents, ServiceLocator.Current.GetInstance<IDocumentService>());
            Assert.Same(documents, ((IServiceProvider)ServiceLocator.Current).GetService(typeof(IDocumentService)));
            // Nothing is registered for IViewService. GetInstance gives null, while
            // GetAllInstances throws ActivationException once ToList enumerates it.
            Assert.Null(ServiceLocator.Current.GetInstance<IViewService>());
            Assert.Throws<ActivationException>(() => ServiceLocator.Current.GetAllInstances<IViewService>().ToList());
        }
    }

    public class SchedulerTests
    {
        [Fact]
        public async Task TheOrderedSchedulerRunsTasksOneAtATimeInQueueOrder()
        {
            var scheduler = new OrderedTaskScheduler();
            var factory = new TaskFactory(scheduler);
            var order = new List<int>();
            int running = 0, maxRunning = 0;
            var tasks = Enumerable.Range(0, 20).Select(i => factory.StartNew(() =>
            {
                // running counts the bodies in progress and maxRunning keeps its peak; the lock
                // guards both maxRunning and order. The sleep widens the window in which an
                // overlap would show.
                int now = System.Threading.Interlocked.Increment(ref running);
                lock (order) { maxRunning = Math.Max(maxRunning, now); order.Add(i); }
                System.Threading.Thread.Sleep(1);
                System.Threading.Interlocked.Decrement(ref running);
            })).ToArray();
            await Task.WhenAll(tasks);

            Assert.Equal(Enumerable.Range(0, 20), order);
            Assert.Equal(1, maxRunning);
        }

        [Fact]
        public async Task TheLimitedSchedulerNeverExceedsItsLevel()
        {
            // Level 2 with 16 tasks that each sleep 5 ms, so overlap is likely; only the upper
            // bound is checked, not that two ever ran together.
            var scheduler = new LimitedConcurrencyLevelTaskScheduler(2);
            var factory = new TaskFactory(scheduler);
            int running = 0, maxRunning = 0;
            var tasks = Enumerable.Range(0, 16).Select(i => factory.StartNew(() =>
            {
                int now = System.Threading.Interlocked.Increment(ref running);
                lock (scheduler) maxRunning = Math.Max(maxRunning, now);
                System.Threading.Thread.Sleep(5);
                System.Threading.Interlocked.Decrement(ref running);
            })).ToArray();
            await Task.WhenAll(tasks);

            Assert.True(maxRunning <= 2);
        }
    }

    public class TextHelperTests
    {
        /// <summary>
        /// Each case is divided by 1024 while a larger unit remains and the fraction is dropped.
        /// 1048575 is 1023.999 KB, shown as "1023 KB"; 1536000 is 1.46 MB, shown as "1 MB"; 5 ×
        /// 1024^5 stays "5120 TB" because TB is the largest unit.
        /// </summary>
        [Theory]
        [InlineData(1023UL, "1023 Bytes")]
        [InlineData(1024UL, "1 KB")]
        [InlineData(1536000UL, "1 MB")]
        [InlineData(1048575UL, "1023 KB")]
        [InlineData(5UL * 1024 * 1024 * 1024 * 1024 * 1024, "5120 TB")]
        public void SizesAreShownInTheLargestWholeUnit(ulong size, string expected)
        {
            Assert.Equal(expected, FileHelper.FormatSize(size));
        }
    }

    public class CurrencyHelperTests
    {
        [Fact]
        public void AKnownCurrencyIsFormattedWithTheCultureOfItsFirstCountry()
        {
            // EUR must resolve to the ca-AD culture, and with Never the amount is that culture's
            // plain currency format.
            Assert.Equal("ca-AD", CurrencyHelper.GetAnyCultureInfoForCurrency("EUR").Name);
            Assert.Equal(string.Format(new CultureInfo("ca-AD"), "{0:C}", 12.5),
                CurrencyHelper.GetFormattedAmount(12.5, "EUR", CurrencyHelper.AppendISOCurrencySymbolStrategy.Never));
            // Many countries use the euro, one uses the yen: only the shared code is added by Auto.
            Assert.EndsWith(" EUR", CurrencyHelper.GetFormattedAmount(12.5, "EUR"));
            // PrependAuto puts the shared code before the amount instead of after it.
            Assert.StartsWith("EUR ", CurrencyHelper.GetFormattedAmount(12.5, "EUR", CurrencyHelper.AppendISOCurrencySymbolStrategy.PrependAuto));
            // With the default strategy a yen amount carries no ISO code at all.
            Assert.DoesNotContain("JPY", CurrencyHelper.GetFormattedAmount(12, "JPY"));
        }
    }
}
