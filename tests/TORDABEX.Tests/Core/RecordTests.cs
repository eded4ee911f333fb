/*
 * Checks the small record types: the Crc32 checksum, tag strings, the User password hash and how
 * it survives JSON and data contract serialization, Archetype built from a dictionary, RawData
 * wrapping an object as typed JSON, the NumericId counter and the step lists of CommandData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using TORDABEX.Common;
using TORDABEX.Core;
using TORDABEX.Core.Entities;
using TORDABEX.Core.Entities.DataLogic;
using TORDABEX.Core.Entities.Users;
using Xunit;

namespace TORDABEX.Tests.Core
{
    public class RecordTests
    {
        /// <summary>
        /// Minimal item type whose Id RawData picks up.
        /// </summary>
        private class Camera
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void Crc32OfTheCheckStringAndOfBadInput()
        {
            var crc = new Crc32();

            // 0xCBF43926 is the standard CRC-32 check value for the ASCII digits 1 to 9.
            Assert.Equal(0xCBF43926u, crc.Get(Encoding.ASCII.GetBytes("123456789")));
            Assert.Equal(0u, crc.Get(new byte[0]));
            // Get also takes an int array, and a value out of byte range yields all ones rather
            // than an exception.
            Assert.Equal(0xFFFFFFFFu, crc.Get(new[] { 300 }));             // not a byte
        }

        [Fact]
        public void TagsAreJoinedAndRemovedAndAlarmStatesHaveTheirOwn()
        {
            // Set joins tags with single spaces, and alarm states carry the 'AlarmState.' prefix.
            string tags = Tags.Set(Tags.AlarmNew, Tags.BotWorks, "camera");

            Assert.Equal("AlarmState.AlarmNew BotWorks camera", tags);
            Assert.Equal("AlarmState.AlarmNew camera", Tags.Remove(tags, Tags.BotWorks));
            Assert.Equal("AlarmState.Archived", Tags.AlarmArchived);
        }

        [Fact]
        public void UserPasswordIsKeptAsItsSha256AndOnlyTheHashIsWrittenOutAndReadBack()
        {
            // Password_Plain only feeds Encrypt; Password holds the Base64 SHA-256 hash.
            var user = new User { UserName = "ana", Password_Plain = "secret" };
            user.Encrypt();
            string json = JsonConvert.SerializeObject(user);
            var contract = new StringWriter();
            // Disposing the XmlTextWriter flushes the output into contract before it is read.
            using (var writer = new System.Xml.XmlTextWriter(contract))
                new DataContractSerializer(typeof(User)).WriteObject(writer, user);

            Assert.Equal("K7rIL0yjg+FK4fKpouKWlk8m3f9xPm91vo/av/Xudys=", user.Password);
            Assert.DoesNotContain("secret", json);
            Assert.DoesNotContain("secret", contract.ToString());
            Assert.Equal(user.Password, JsonConvert.DeserializeObject<User>(json).Password);   // a loaded user is not hashed again
            user.Password_Plain = null;
            user.Encrypt();
            Assert.Equal("47SHJpz0IBGy+/JSlO+3KGnpNeJms7SDsOFLP9sZiXX=", user.Password);        // no password: the empty one's hash
        }

        [Fact]
        public void ArchetypeFromADictionaryTakesNullValuesAndReadsAnIdThatIsNoStringAsText()
        {
            Guid id = Guid.NewGuid();
            // The Id given as text is parsed into a Guid.
            var record = new Archetype(new Dictionary<string, object> { { "Id", id.ToString() }, { "Name", null } });

            Assert.Equal(id, record.Id);
            Assert.Null(record["Name"]);
            // A lower-case 'id' key holding null gives no Id.
            Assert.Null(new Archetype(new Dictionary<string, object> { { "id", null } }).Id);
            // A numeric 'id' is kept as an ordinary value readable by its key.
            Assert.Equal(7, new Archetype(new Dictionary<string, object> { { "id", 7 } })["id"]);
        }

        [Fact]
        public void RawDataKeepsTheItemsIdTypeAndJsonAndGivesTheItemBack()
        {
            var camera = new Camera { Id = Guid.NewGuid(), Name = "cam1" };
            Guid operation = Guid.NewGuid();
            var raw = new RawData(camera, operation, "video");
            DateTime recorded = raw.RecordDate;
            // This Camera has an empty Id, yet raw keeps the first Id while taking the new Name.
            raw.SetFrom(new Camera { Name = "cam2" });

            Assert.Equal(camera.Id, raw.Id);                                  // kept on the second SetFrom
            Assert.Equal(typeof(Camera).FullName, raw.DataType);
            Assert.Equal("cam2", raw.As<Camera>().Name);
            Assert.Equal("video", raw.Tags);
            Assert.Equal(operation, raw.OperationId);
            Assert.Equal(recorded, raw.RecordDate);
            // A RawData built from plain text still gets a fresh, non-empty Id.
            Assert.NotEqual(Guid.Empty, new RawData("text").Id);
            // A RawData with no data gives back a default Camera, not null.
            Assert.Null(new RawData().As<Camera>().Name);
        }

        [Fact]
        public void NumericIdCountsUpAndCommandDataListsItsNextCommands()
        {
            // Starting one below long.MaxValue, the second increment overflows.
            var counter = new NumericId { Value = long.MaxValue - 1 };
            counter.Increase();
            counter.Increase();
            Guid a = Guid.NewGuid(), b = Guid.NewGuid(), c = Guid.NewGuid();
            // Steps are Guids separated by '|'; empty segments such as the trailing one are
            // skipped, and Nextings lists the error steps after the next steps.
            var command = new CommandData { NextCommands = a + "|" + b + "|", OnErrorCommands = c.ToString() };

            Assert.Equal(long.MinValue, counter.Value);                          // wraps
            Assert.True(counter.Modified > DateTime.UtcNow.AddMinutes(-1));
            Assert.Equal(new[] { a, b, c }, command.Nextings);
            // Empty and separator-only strings yield no steps.
            Assert.Empty(new CommandData { NextCommands = "", OnErrorCommands = "|" }.Nextings);
            Assert.Equal(new[] { a }, new CommandData { NextCommands = a.ToString() }.Nextings);   // no error steps
        }
    }
}
