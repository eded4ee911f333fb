/*
 * Tests for the plugin's event handling: alarms sent for a sensor notification, the event names
 * and default sources read from the plugin's device events, a map icon kept after an item is
 * reloaded, and typed reads of item properties. AlarmFor captures what the send prints to the
 * console and keeps only the "[alarm]" lines, so each assertion reads the alarm text for one
 * notification. The two tests that call the plugin's Init clear Globals.CallingAssembly in a
 * finally block once they are done.
 */
using System;
using System.IO;
using System.Linq;
using FlySenseMonitor;
using TORDABEX.Common;
using TORDABEX.PluginBase;
using TORDABEX.Tests.FlySense;
using VideoOS.Platform;
using Xunit;

namespace TORDABEX.Tests.PluginBase
{
    public class EventManagerTests
    {
        /// <summary>The alarm lines the server printed for a notification raised on a new sensor with these properties.</summary>
        private static string AlarmFor(params string[] properties)
        {
            // Each call builds a distinct sensor, with a fresh object id on the master site's
            // server.
            var sensor = new Item(new FQID(EnvironmentManager.Instance.MasterSite.ServerId, Guid.NewGuid(), Guid.Empty), "Sensor");
            // Arguments are name/value pairs: properties[0] is a name and properties[1] its value,
            // and so on, so the count must be even.
            for (int i = 0; i < properties.Length; i += 2) sensor.Properties.Add(properties[i], properties[i + 1]);
            var output = new StringWriter();
            // The original writer is kept so the finally block can restore it even when the send
            // throws, as it does in the FormatException case.
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                EventManager.SendAlarmToMilestone(sensor, new NotificationEvent { Device = sensor, Event = "Vape", AlarmDefinition = "Vape alarm" });
            }
            finally
            {
                Console.SetOut(console);
            }
            // Splitting on '\n' and joining only the "[alarm]" lines gives "" when no alarm was
            // printed, which the RaiseAlarms "false" case relies on.
            return string.Concat(output.ToString().Split('\n').Where(l => l.StartsWith("[alarm]")));
        }

        [Fact]
        public void TheSensorsPropertiesDecideWhetherAnAlarmIsRaisedAndWhichCamerasItShows()
        {
            FlySensePluginTests.LoadItems(Guid.NewGuid());
            Assert.Contains("'Vape alarm' from 'Sensor'", AlarmFor());
            // "false" suppresses the alarm entirely, while a value that is no bool makes the send
            // throw FormatException instead of falling back to a default.
            Assert.Equal("", AlarmFor("RaiseAlarms", "false"));
            Assert.Throws<FormatException>(() => AlarmFor("RaiseAlarms", "maybe"));

            // Associated cameras are shown only with ShowCameras; an id that names no camera gives an empty reference.
            string hall = "0c000000-0000-0000-0000-000000000001";
            Assert.Contains("cameras []", AlarmFor("AssociatedCameras", hall));
            // Two ids joined by ';' are shown in list order: the first is expected to name "Hall
            // camera", and the random second names nothing and shows as "(none)".
            Assert.Contains("cameras [Hall camera, (none)]", AlarmFor("AssociatedCameras", hall + ";" + Guid.NewGuid(), "ShowCameras", "true"));
        }

        [Fact]
        public void EachDeviceKindsEventsComeFromThePluginsDeviceEvents()
        {
            try
            {
                new flysense_plugin().Init();
                Assert.Equal(new[] { "Extreme sound", "Sound", "Vape", "Tampering" }, EventsHelper.GetEventsToSendOrCreate());
                // The lookup trims and ignores case, so " VAPE " gives the same uid as the string
                // "vapper".
                Assert.Equal(Globals.GetUIDFromString("vapper"), EventsHelper.GetEventDefaultSource(" VAPE "));
                // An event name that no device kind declares gives Guid.Empty instead of throwing.
                Assert.Equal(Guid.Empty, EventsHelper.GetEventDefaultSource("Smoke"));
            }
            finally
            {
                Globals.CallingAssembly = null;
            }
        }

        [Fact]
        public void AnIconPutBackToItsDefaultIsNotReplacedByTheAlarmsIconWhenTheItemIsReloaded()
        {
            try
            {
                new flysense_plugin().Init();
                FlySensePluginTests.LoadItems(Definition.PluginId);
                Item cam = Definition.MyItems.First(i => i.Name == "Cam3"), mic = Definition.MyItems.First(i => i.Name == "Mic1");
                mic.Properties.Add(mic.FQID.ObjectId.ToString(), mic.FQID.ObjectId.ToString());
                // The vape notification sets the alarm's icon first, and SetDefaultMapIcon then
                // puts the default back, which is the state the reload must keep.
                EventManager.UpdateIconFromEvent(new NotificationEvent { Device = mic, Event = "Vape" });
                EventManager.SetDefaultMapIcon(mic);

                // The reload is imitated with an ItemData naming the mic by object id and kind,
                // passed together with cam.
                EventManager.EnsureIconFromItem(new TORDABEX.PluginBase.Admin.ItemControl.ItemData { Id = mic.FQID.ObjectId, RecordKind = mic.FQID.Kind }, cam);

                Assert.Equal(Globals.GetUIDFromString("vapper_icon"), mic.MapIconKey);
            }
            finally
            {
                Globals.CallingAssembly = null;
            }
        }

        [Fact]
        public void TypedReadsOfItemPropertiesFallBackToTheirDefault()
        {
            var item = new Item(new FQID(EnvironmentManager.Instance.MasterSite.ServerId, Guid.NewGuid(), Guid.Empty), "Sensor");
            item.Properties.Add("Port", "8091");
            item.Properties.Add("Flag", "yes");
            item.Properties.Add("Day", "Friday");
            item.Properties.Add("Json", "{\"a\":{\"b\":1}}");
            // GetPropertyOrDefault parses to the default's type: "8091" gives 8091, while "yes" is
            // no int, so the default 1 comes back.
            Assert.Equal(8091, item.GetPropertyOrDefault("Port", 1));
            Assert.Equal(1, item.GetPropertyOrDefault("Flag", 1));
            // With an int default, GetProperty returns the stored string "yes" as it is.
            Assert.Equal("yes", item.GetProperty("Flag", 1));
            // With a bool default this read returns true, and a missing key returns its default
            // false.
            Assert.True(item.GetProperty("Flag", true));
            Assert.False(item.GetProperty("Missing", false));
            Assert.Equal(DayOfWeek.Friday, item.GetProperty<DayOfWeek>("Day"));
            // "yes" is no DayOfWeek name, so the read gives default(DayOfWeek) instead of
            // throwing.
            Assert.Equal(default(DayOfWeek), item.GetProperty<DayOfWeek>("Flag"));
            // GetGeneric parses the JSON into nested Generic objects, and numbers come back as
            // long, so 1 has to be compared as 1L.
            Assert.Equal(1L, ((TORDABEX.Common.Entities.Generic)item.GetGeneric("Json")["a"])["b"]);
            // The extension is called on a null item and must return null instead of throwing.
            Assert.Null(((Item)null).GetProperty("Port"));
        }
    }
}
