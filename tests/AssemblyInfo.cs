// The player and iwatch talk over one machine-wide pipe name, and several tests start processes:
// the test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
