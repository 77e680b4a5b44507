/*
 * Serves a fixed, hard-coded fuse table in place of reading one from a device. The table has three
 * levels: FuseDelay groups labelled "0.1s", "0.2s", "0.4s", "35ms" and "5s"; inside each, four
 * FuseType lists named "LSB", "LSC", "LSD" and "gG"; and inside those, Fuse entries built from two
 * strings. The whole tree is rebuilt on every call, so callers can change what they receive
 * without affecting later calls.
 */
using Domain.Application.Services.Fuses;
using Domain.Models;
using Domain.Models.Fuses;

namespace Domain.Application.Services.Fakes;

/// <summary>
/// Synchronous and free of shared state: there are no fields, and GetFuseTable returns at once
/// without sleeping, unlike the other services in this folder.
/// </summary>
public class FakeFuseService : IFuseService
{
    /// <summary>
    /// The device argument is never read, so every device gets an identical table.
    /// </summary>
    public FuseTable GetFuseTable(Device device)
    {
        // Groups and lists keep the order written here, which is not sorted by duration because
        // the labels mix seconds and milliseconds, so code that looks up a group should match its
        // label text. List lengths differ: 0.1s LSB has 14 entries starting at "6A", 0.2s LSC has
        // 16 starting at "2A", 0.4s LSB stops at "63A" with 13, and the gG lists run from 18
        // (35ms) to 26 (5s). All values are strings with an "A" suffix, some with decimals such as
        // "140.4A", so any comparison or arithmetic must parse them first. In the 0.1s group, LSB
        // entries pair each first value with five times it ("6A" to "30A"), LSC with ten times,
        // LSD with twenty times.
        return new FuseTable(
        [
            new FuseDelay("0.1s",
            [
                new FuseType("LSB",
                [
                    new Fuse("6A", "30A"),
                    new Fuse("10A", "50A"),
                    new Fuse("13A", "65A"),
                    new Fuse("16A", "80A"),
                    new Fuse("20A", "100A"),
                    new Fuse("25A", "125A"),
                    new Fuse("32A", "160A"),
                    new Fuse("35A", "175A"),
                    new Fuse("40A", "200A"),
                    new Fuse("50A", "250A"),
                    new Fuse("63A", "315A"),
                    new Fuse("80A", "400A"),
                    new Fuse("100A", "500A"),
                    new Fuse("125A", "625A")
                ]),

                new FuseType("LSC",
                [
                    new Fuse("6A", "60A"),
                    new Fuse("10A", "100A"),
                    new Fuse("13A", "130A"),
                    new Fuse("16A", "160A"),
                    new Fuse("20A", "200A"),
                    new Fuse("25A", "250A"),
                    new Fuse("32A", "320A"),
                    new Fuse("35A", "350A"),
                    new Fuse("40A", "400A"),
                    new Fuse("50A", "500A"),
                    new Fuse("63A", "630A"),
                    new Fuse("80A", "800A"),
                    new Fuse("100A", "1000A"),
                    new Fuse("125A", "1250A")
                ]),

                new FuseType("LSD",
                [
                    new Fuse("6A", "120A"),
                    new Fuse("10A", "200A"),
                    new Fuse("13A", "260A"),
                    new Fuse("16A", "320A"),
                    new Fuse("20A", "400A"),
                    new Fuse("25A", "500A"),
                    new Fuse("32A", "640A"),
                    new Fuse("35A", "700A"),
                    new Fuse("40A", "800A"),
                    new Fuse("50A", "1000A"),
                    new Fuse("63A", "1260A"),
                    new Fuse("80A", "1600A"),
                    new Fuse("100A", "2000A"),
                    new Fuse("125A", "2500A")
                ]),

                new FuseType("gG",
                [
                    new Fuse("2A", "0A"),
                    new Fuse("4A", "47A"),
                    new Fuse("6A", "72A"),
                    new Fuse("8A", "92A"),
                    new Fuse("10A", "110A"),
                    new Fuse("13A", "140.4A"),
                    new Fuse("16A", "150A"),
                    new Fuse("20A", "3420A"),
                    new Fuse("25A", "260A"),
                    new Fuse("32A", "350A"),
                    new Fuse("35A", "453.2A"),
                    new Fuse("40A", "450A"),
                    new Fuse("50A", "610A"),
                    new Fuse("63A", "820A"),
                    new Fuse("80A", "1100A"),
                    new Fuse("100A", "1450A"),
                    new Fuse("125A", "1910A"),
                    new Fuse("160A", "2590A"),
                    new Fuse("200A", "3420A"),
                    new Fuse("250A", "4500A"),
                    new Fuse("315A", "6000A"),
                    new Fuse("400A", "8060A")
                ])
            ]),

            new FuseDelay("0.2s",
            [
                new FuseType("LSB",
                [
                    new Fuse("6A", "30A"),
                    new Fuse("10A", "50A"),
                    new Fuse("13A", "65A"),
                    new Fuse("16A", "80A"),
                    new Fuse("20A", "100A"),
                    new Fuse("25A", "125A"),
                    new Fuse("32A", "160A"),
                    new Fuse("35A", "175A"),
                    new Fuse("40A", "200A"),
                    new Fuse("50A", "250A"),
                    new Fuse("63A", "315A"),
                    new Fuse("80A", "400A"),
                    new Fuse("100A", "500A"),
                    new Fuse("125A", "625A")
                ]),

                new FuseType("LSC",
                [
                    new Fuse("2A", "20A"),
                    new Fuse("4A", "40A"),
                    new Fuse("6A", "60A"),
                    new Fuse("10A", "100A"),
                    new Fuse("13A", "130A"),
                    new Fuse("16A", "160A"),
                    new Fuse("20A", "200A"),
                    new Fuse("25A", "250A"),
                    new Fuse("32A", "320A"),
                    new Fuse("35A", "350A"),
                    new Fuse("40A", "400A"),
                    new Fuse("50A", "500A"),
                    new Fuse("63A", "630A"),
                    new Fuse("80A", "800A"),
                    new Fuse("100A", "1000A"),
                    new Fuse("125A", "1250A")
                ]),

                new FuseType("LSD",
                [
                    new Fuse("6A", "120A"),
                    new Fuse("10A", "200A"),
                    new Fuse("13A", "260A"),
                    new Fuse("16A", "320A"),
                    new Fuse("20A", "400A"),
                    new Fuse("25A", "500A"),
                    new Fuse("32A", "640A"),
                    new Fuse("35A", "700A"),
                    new Fuse("40A", "800A"),
                    new Fuse("50A", "1000A"),
                    new Fuse("63A", "1260A"),
                    new Fuse("80A", "1600A"),
                    new Fuse("100A", "2000A"),
                    new Fuse("125A", "2500A")
                ]),

                new FuseType("gG",
                [
                    new Fuse("2A", "19A"),
                    new Fuse("4A", "39A"),
                    new Fuse("6A", "57A"),
                    new Fuse("10A", "97A"),
                    new Fuse("13A", "118A"),
                    new Fuse("16A", "126A"),
                    new Fuse("20A", "171A"),
                    new Fuse("25A", "215A"),
                    new Fuse("32A", "308A"),
                    new Fuse("35A", "374A"),
                    new Fuse("40A", "381A"),
                    new Fuse("50A", "545A"),
                    new Fuse("63A", "663A"),
                    new Fuse("80A", "965A"),
                    new Fuse("100A", "1195A"),
                    new Fuse("125A", "1708A"),
                    new Fuse("160A", "2042A"),
                    new Fuse("200A", "2971A"),
                    new Fuse("250A", "3615A"),
                    new Fuse("315A", "4985A"),
                    new Fuse("400A", "6633A"),
                    new Fuse("500A", "8825A")
                ])
            ]),

            new FuseDelay("0.4s",
            [
                new FuseType("LSB",
                [
                    new Fuse("2A", "10A"),
                    new Fuse("4A", "20A"),
                    new Fuse("6A", "30A"),
                    new Fuse("10A", "50A"),
                    new Fuse("13A", "65A"),
                    new Fuse("16A", "80A"),
                    new Fuse("20A", "100A"),
                    new Fuse("25A", "125A"),
                    new Fuse("32A", "160A"),
                    new Fuse("35A", "160A"),
                    new Fuse("40A", "200A"),
                    new Fuse("50A", "250A"),
                    new Fuse("63A", "315A")
                ]),

                new FuseType("LSC",
                [
                    new Fuse("2A", "20A"),
                    new Fuse("4A", "40A"),
                    new Fuse("6A", "60A"),
                    new Fuse("10A", "100A"),
                    new Fuse("13A", "130A"),
                    new Fuse("16A", "160A"),
                    new Fuse("20A", "200A"),
                    new Fuse("25A", "250A"),
                    new Fuse("32A", "320A"),
                    new Fuse("35A", "320A"),
                    new Fuse("40A", "400A"),
                    new Fuse("50A", "500A"),
                    new Fuse("63A", "630A")
                ]),

                new FuseType("LSD",
                [
                    new Fuse("2A", "20A"),
                    new Fuse("4A", "40A"),
                    new Fuse("6A", "120A"),
                    new Fuse("10A", "200A"),
                    new Fuse("13A", "260A"),
                    new Fuse("16A", "320A"),
                    new Fuse("20A", "400A"),
                    new Fuse("25A", "500A"),
                    new Fuse("32A", "640A"),
                    new Fuse("35A", "640A"),
                    new Fuse("40A", "800A"),
                    new Fuse("50A", "1000A"),
                    new Fuse("63A", "1260A")
                ]),

                new FuseType("gG",
                [
                    new Fuse("2A", "6A"),
                    new Fuse("4A", "19A"),
                    new Fuse("6A", "46A"),
                    new Fuse("10A", "81A"),
                    new Fuse("13A", "100A"),
                    new Fuse("16A", "107A"),
                    new Fuse("20A", "146A"),
                    new Fuse("25A", "180A"),
                    new Fuse("32A", "272A"),
                    new Fuse("35A", "309A"),
                    new Fuse("40A", "319A"),
                    new Fuse("50A", "464A"),
                    new Fuse("63A", "545A"),
                    new Fuse("80A", "837A"),
                    new Fuse("100A", "1018A"),
                    new Fuse("125A", "1455A"),
                    new Fuse("160A", "1678A"),
                    new Fuse("200A", "2530A"),
                    new Fuse("250A", "2918A"),
                    new Fuse("315A", "4096A"),
                    new Fuse("400A", "5451A"),
                    new Fuse("500A", "7516A"),
                    new Fuse("630A", "9371A")
                ])
            ]),

            new FuseDelay("35ms",
            [
                new FuseType("LSB",
                [
                    new Fuse("6A", "30A"),
                    new Fuse("10A", "50A"),
                    new Fuse("13A", "65A"),
                    new Fuse("16A", "80A"),
                    new Fuse("20A", "100A"),
                    new Fuse("25A", "125A"),
                    new Fuse("32A", "160A"),
                    new Fuse("35A", "175A"),
                    new Fuse("40A", "200A"),
                    new Fuse("50A", "250A"),
                    new Fuse("63A", "315A"),
                    new Fuse("80A", "400A"),
                    new Fuse("100A", "500A"),
                    new Fuse("125A", "625A")
                ]),

                new FuseType("LSC",
                [
                    new Fuse("6A", "60A"),
                    new Fuse("10A", "100A"),
                    new Fuse("13A", "130A"),
                    new Fuse("16A", "160A"),
                    new Fuse("20A", "200A"),
                    new Fuse("25A", "250A"),
                    new Fuse("32A", "320A"),
                    new Fuse("35A", "350A"),
                    new Fuse("40A", "400A"),
                    new Fuse("50A", "500A"),
                    new Fuse("63A", "630A"),
                    new Fuse("80A", "800A"),
                    new Fuse("100A", "1000A"),
                    new Fuse("125A", "1250A")
                ]),

                new FuseType("LSD",
                [
                    new Fuse("6A", "120A"),
                    new Fuse("10A", "200A"),
                    new Fuse("13A", "260A"),
                    new Fuse("16A", "320A"),
                    new Fuse("20A", "400A"),
                    new Fuse("25A", "500A"),
                    new Fuse("32A", "640A"),
                    new Fuse("35A", "700A"),
                    new Fuse("40A", "800A"),
                    new Fuse("50A", "1000A"),
                    new Fuse("63A", "1260A"),
                    new Fuse("80A", "1600A"),
                    new Fuse("100A", "2000A"),
                    new Fuse("125A", "2500A")
                ]),

                new FuseType("gG",
                [
                    new Fuse("6A", "103A"),
                    new Fuse("10A", "166A"),
                    new Fuse("13A", "193A"),
                    new Fuse("16A", "207A"),
                    new Fuse("20A", "277A"),
                    new Fuse("25A", "361A"),
                    new Fuse("32A", "539A"),
                    new Fuse("35A", "618A"),
                    new Fuse("40A", "694A"),
                    new Fuse("50A", "919A"),
                    new Fuse("63A", "1217A"),
                    new Fuse("80A", "1567A"),
                    new Fuse("100A", "2075A"),
                    new Fuse("125A", "2826A"),
                    new Fuse("160A", "3538A"),
                    new Fuse("200A", "4556A"),
                    new Fuse("250A", "6032A"),
                    new Fuse("315A", "7767A")
                ])
            ]),

            new FuseDelay("5s",
            [
                new FuseType("LSB",
                [
                    new Fuse("2A", "10A"),
                    new Fuse("4A", "20A"),
                    new Fuse("6A", "30A"),
                    new Fuse("10A", "50A"),
                    new Fuse("13A", "65A"),
                    new Fuse("16A", "80A"),
                    new Fuse("20A", "100A"),
                    new Fuse("25A", "125A"),
                    new Fuse("32A", "160A"),
                    new Fuse("35A", "175A"),
                    new Fuse("40A", "200A"),
                    new Fuse("50A", "250A"),
                    new Fuse("63A", "315A"),
                    new Fuse("80A", "400A"),
                    new Fuse("100A", "500A"),
                    new Fuse("125A", "625A")
                ]),

                new FuseType("LSC",
                [
                    new Fuse("2A", "20A"),
                    new Fuse("4A", "40A"),
                    new Fuse("6A", "60A"),
                    new Fuse("10A", "80A"),
                    new Fuse("13A", "90A"),
                    new Fuse("16A", "100A"),
                    new Fuse("20A", "150A"),
                    new Fuse("25A", "170A"),
                    new Fuse("32A", "220A"),
                    new Fuse("35A", "228A"),
                    new Fuse("40A", "250A"),
                    new Fuse("50A", "300A"),
                    new Fuse("63A", "500A"),
                    new Fuse("80A", "500A"),
                    new Fuse("100A", "600A"),
                    new Fuse("125A", "750A")
                ]),

                new FuseType("LSD",
                [
                    new Fuse("2A", "20A"),
                    new Fuse("4A", "40A"),
                    new Fuse("6A", "60A"),
                    new Fuse("10A", "100A"),
                    new Fuse("13A", "100A"),
                    new Fuse("16A", "110A"),
                    new Fuse("20A", "150A"),
                    new Fuse("25A", "170A"),
                    new Fuse("32A", "220A"),
                    new Fuse("35A", "228A"),
                    new Fuse("40A", "250A"),
                    new Fuse("50A", "300A"),
                    new Fuse("63A", "500A"),
                    new Fuse("80A", "520A"),
                    new Fuse("100A", "650A"),
                    new Fuse("125A", "820A")
                ]),

                new FuseType("gG",
                [
                    new Fuse("2A", "6A"),
                    new Fuse("4A", "19A"),
                    new Fuse("6A", "28A"),
                    new Fuse("8A", "35A"),
                    new Fuse("10A", "47A"),
                    new Fuse("13A", "55A"),
                    new Fuse("16A", "65A"),
                    new Fuse("20A", "85A"),
                    new Fuse("25A", "110A"),
                    new Fuse("32A", "150A"),
                    new Fuse("35A", "173A"),
                    new Fuse("40A", "190A"),
                    new Fuse("50A", "250A"),
                    new Fuse("63A", "320A"),
                    new Fuse("80A", "425A"),
                    new Fuse("100A", "580A"),
                    new Fuse("125A", "715A"),
                    new Fuse("160A", "950A"),
                    new Fuse("200A", "1250A"),
                    new Fuse("250A", "1650A"),
                    new Fuse("315A", "2200A"),
                    new Fuse("400A", "2840A"),
                    new Fuse("500A", "3800A"),
                    new Fuse("630A", "5100A"),
                    new Fuse("800A", "7000A"),
                    new Fuse("1000A", "9500A")
                ])
            ])
        ]);
    }
}
