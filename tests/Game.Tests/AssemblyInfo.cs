// The engine stand-in holds one world, as Unity does: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
