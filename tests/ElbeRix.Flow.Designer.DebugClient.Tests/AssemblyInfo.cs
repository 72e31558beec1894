using Xunit;

// Windows Forms under Mono is set up once per process and not from several threads at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
