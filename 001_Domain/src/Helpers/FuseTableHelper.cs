/*
 * Builds a one-entry fuse table, nested from the inside out: a single delay holding a single type
 * holding a single fuse rated 1A nominal and 2A short-circuit.
 */
using Domain.Models.Fuses;

namespace Domain.Helpers;

public static class FuseTableHelper
{
    public static FuseTable GetFuseTable()
    {
        var fuse = new Fuse(
            nominalCurrent: "1A",
            shortCircuitCurrent: "2A"
        );

        var fuseType = new FuseType(
            name: "TypeA",
            [fuse]
        );

        var fuseDelay = new FuseDelay(
            name: "DelayA",
            [fuseType]
        );

        return new FuseTable([fuseDelay]);
    }
}
