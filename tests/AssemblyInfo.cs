// The tests share the engine stand-in's global state, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
