using Xunit;

// The Windows Forms tests share one display: run the test classes one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
