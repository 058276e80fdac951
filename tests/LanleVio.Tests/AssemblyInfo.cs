// The program keeps its state in singletons (DeviceManager, Command, the message receivers), so the
// test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
