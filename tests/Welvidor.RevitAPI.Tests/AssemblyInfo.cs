// The library keeps static state (ElemId's mode, the Revit host's queues): its tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
