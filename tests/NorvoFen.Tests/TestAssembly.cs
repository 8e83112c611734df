using Xunit;

// Several parts keep process-wide state (the stored settings of PersistanceHelper, the app settings
// that the backend tests point at their stand-in, the one WinForms UI thread): the test classes run
// one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
