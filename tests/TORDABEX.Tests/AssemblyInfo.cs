using Xunit;

// Logger and the socket servers keep static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
