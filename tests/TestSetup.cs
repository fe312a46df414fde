using Xunit;

// The engine stand-in is global static state: test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
