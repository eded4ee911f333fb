using TORDABEX.Intercom.API.Intercom;
using Xunit;

namespace TORDABEX.Tests.Intercom
{
    public class DoorSystemTests
    {
        [Fact]
        public void TheDoorOpensAndClosesWithItsPinAndNotWithAnother()
        {
            using (PbxStandIn unit = new PbxStandIn())
            {
                DoorSystem door = new DoorSystem($"http://127.0.0.1:{unit.Server.Port}", "admin", "door123");

                Assert.False(door.Open("9999").Result);
                Assert.Equal("closed", unit.Server.Door.State);
                Assert.True(door.Open("1234").Result);
                Assert.Equal("open", unit.Server.Door.State);
                Assert.True(door.Close("1234").Result);
                Assert.Equal("closed", unit.Server.Door.State);
            }
        }
    }
}
