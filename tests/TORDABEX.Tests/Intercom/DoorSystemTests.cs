using System.Threading.Tasks;
using TORDABEX.Intercom.API.Intercom;
using Xunit;

namespace TORDABEX.Tests.Intercom
{
    public class DoorSystemTests
    {
        [Fact]
        public async Task TheDoorOpensAndClosesWithItsPinAndNotWithAnother()
        {
            using (PbxStandIn unit = new PbxStandIn())
            {
                DoorSystem door = new DoorSystem($"http://127.0.0.1:{unit.Server.Port}", "admin", "door123");

                // A wrong pin returns false and leaves the door closed.
                Assert.False(await door.Open("9999"));
                Assert.Equal("closed", unit.Server.Door.State);
                Assert.True(await door.Open("1234"));
                Assert.Equal("open", unit.Server.Door.State);
                Assert.True(await door.Close("1234"));
                Assert.Equal("closed", unit.Server.Door.State);
            }
        }

        [Fact]
        public async Task EachDoorSystemKeepsItsOwnUnitAndCredentials()
        {
            using (PbxStandIn first = new PbxStandIn())
            using (PbxStandIn second = new PbxStandIn())
            {
                DoorSystem door = new DoorSystem($"http://127.0.0.1:{first.Server.Port}", "admin", "door123");
                // A second instance for another unit and credentials is built but never used.
                // Opening the first door afterwards must still reach the first unit only.
                new DoorSystem($"http://127.0.0.1:{second.Server.Port}", "other", "other");

                Assert.True(await door.Open("1234"));
                Assert.Equal("open", first.Server.Door.State);
                Assert.Equal("closed", second.Server.Door.State);
            }
        }
    }
}
