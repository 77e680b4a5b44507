using Domain.Models.Fuses;

namespace Domain.Helpers;

public static class FuseTableHelper
{
    public static FuseTable GetFuseTable()
    {
        var fuse = new Fuse(
            fuseA: "1A",
            fuseB: "2A"
        );

        var fuseType = new FuseType(
            typeName: "TypeA",
            [fuse]
        );

        var fuseDelay = new FuseDelay(
            delayName: "DelayA",
            [fuseType]
        );

        // The table nests one delay, which holds one type, which holds one fuse pair.
        return new FuseTable([fuseDelay]);
    }
}
