using Xunit;

// The game's managers are singletons, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
