/*
 * Runs all tests one at a time, because Host's objects, clock and input are static.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("engine")]
public class EngineCollection { }
