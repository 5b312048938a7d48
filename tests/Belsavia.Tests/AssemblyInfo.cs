using Xunit;

// The program keeps its serial port, device list, database connection and HOME in static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
