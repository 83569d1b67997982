using Xunit;

// The parts keep their services in process-wide singletons (ServiceLocator, Singleton<T>), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
