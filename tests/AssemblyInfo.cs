using Xunit;

// One test at a time: the UI culture (LocalizedText), the working directory and the stand-ins' static state are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
