using Xunit;

// The UI stand-in is one process-wide application and Addon is static: test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
