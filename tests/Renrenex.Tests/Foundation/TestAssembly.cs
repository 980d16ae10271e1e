// the parts keep static state (cached associates, the current associate, resize events, semaphores):
// the test classes run one after another
[assembly: CollectionBehavior(DisableTestParallelization = true)]
