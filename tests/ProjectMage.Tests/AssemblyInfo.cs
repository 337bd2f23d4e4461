using Xunit;

// The game and the platform tests each run a MonoGame Game on one display, and the game keeps
// its state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
