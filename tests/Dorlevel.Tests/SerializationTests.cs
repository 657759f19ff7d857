using System;
using System.Collections;
using System.IO;
using Dorlevel.EFatura.DataObjects.Entity;
using Dorlevel.Framework.Utils.Serialization;
using Xunit;

namespace Dorlevel.Tests
{
    /// <summary>
    /// Dorlevel.Framework's serializers (NSerializer's Binary, BSON and JSON, the obsolete NBinarySerializer): the suite's
    /// entities are written and read back; text that names a type from outside the suite's is refused.
    /// </summary>
    public class SerializationTests
    {
        private static TBLEIMZAREG Entity()
        {
            return new TBLEIMZAREG { COMPUTERNAME = "MUHASEBE01", SLOTID = 3, SEAL_USAGE = true, D_YEDEK1 = new DateTime(2024, 5, 6), F_YEDEK1 = 1.5m };
        }

        private static void AssertReadsTheEntityAndRefusesOtherTypes(Func<object, object> writeAndRead)
        {
            var read = (TBLEIMZAREG)writeAndRead(Entity());
            Assert.Equal(("MUHASEBE01", 3, true, new DateTime(2024, 5, 6), 1.5m), (read.COMPUTERNAME, read.SLOTID, read.SEAL_USAGE, read.D_YEDEK1, read.F_YEDEK1));

            Assert.ThrowsAny<Exception>(() => writeAndRead(new Hashtable { ["Sirket"] = "DORLEVELTEST" }));
        }

        [Fact]
        public void Binary_ReadsTheSuitesTypesOnly()
        {
            AssertReadsTheEntityAndRefusesOtherTypes(o => NSerializer.Binary.Deserialize(NSerializer.Binary.Serialize(o)));
        }

        [Fact]
        public void Bson_ReadsTheSuitesTypesOnly()
        {
            AssertReadsTheEntityAndRefusesOtherTypes(o => NSerializer.BSON.Deserialize(NSerializer.BSON.Serialize(o)));
        }

        [Fact]
        public void Json_ReadsTheSuitesTypesOnly()
        {
            AssertReadsTheEntityAndRefusesOtherTypes(o => NSerializer.JSON.Deserialize<object>(NSerializer.JSON.Serialize(o)));
        }

#pragma warning disable CS0618 // NBinarySerializer is obsolete, yet public
        [Fact]
        public void ObsoleteBinarySerializer_ReadsTheSuitesTypesOnly()
        {
            AssertReadsTheEntityAndRefusesOtherTypes(o =>
            {
                using (var stream = new MemoryStream())
                {
                    new NBinarySerializer().Serialize(stream, o);
                    stream.Position = 0;
                    return new NBinarySerializer().Deserialize(stream);
                }
            });
        }
#pragma warning restore CS0618
    }
}
