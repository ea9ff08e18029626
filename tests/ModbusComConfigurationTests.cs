/*
 * Checks the file round trip of ModbusCom.Configuration and its failure handling. Values set on
 * Current are written, Current is nulled, and reading must bring them back. For a missing file or
 * one holding another serialized type, readConfiguration rethrows but still leaves a default
 * CurrentConfiguration in Current. The test asserts the default values found there.
 */
using System;
using System.IO;
using NUnit.Framework;

namespace Tests
{
    [TestFixture]
    public class ModbusComConfigurationTests
    {
        string file;

        [SetUp]
        public void SetUp()
        {
            file = Path.GetTempFileName();
        }

        [TearDown]
        public void TearDown()
        {
            File.Delete(file);
        }

        [Test]
        public void WrittenSettingsReadBack()
        {
            ModbusCom.Configuration.Current = new ModbusCom.CurrentConfiguration();
            ModbusCom.Configuration.Current.ComInterval = 2.5f;
            ModbusCom.Configuration.Current._32bitRegs = true;
            ModbusCom.Configuration.Current.BeginAddr = 100;
            ModbusCom.Configuration.Current.RegistersNo = 20;
            ModbusCom.Configuration.writeConfiguration(file);

            // Nulled so the asserts can only pass on values that came from the file.
            ModbusCom.Configuration.Current = null;
            ModbusCom.Configuration.readConfiguration(file);

            Assert.AreEqual(2.5f, ModbusCom.Configuration.Current.ComInterval);
            Assert.IsTrue(ModbusCom.Configuration.Current._32bitRegs);
            Assert.AreEqual(100u, ModbusCom.Configuration.Current.BeginAddr);
            Assert.AreEqual(20u, ModbusCom.Configuration.Current.RegistersNo);
        }

        [Test]
        public void MissingOrForeignFileLeavesDefaultsAndRethrows()
        {
            File.Delete(file);
            ModbusCom.Configuration.Current = null;
            Assert.Throws<FileNotFoundException>(() => ModbusCom.Configuration.readConfiguration(file));
            // Even though the read failed, Current is not null and holds defaults; 126 is
            // RegistersNo of a fresh configuration.
            Assert.AreEqual(126u, ModbusCom.Configuration.Current.RegistersNo);

            // A file that holds another serialized type is refused by the binder.
            using (var s = File.Create(file))
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(s, new Version(1, 2));
            // BeginAddr is set to 7 before the read; finding 0 afterwards proves Current was
            // replaced by defaults and not left as it was.
            ModbusCom.Configuration.Current = new ModbusCom.CurrentConfiguration { BeginAddr = 7 };
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => ModbusCom.Configuration.readConfiguration(file));
            Assert.AreEqual(0u, ModbusCom.Configuration.Current.BeginAddr);
            Assert.IsFalse(ModbusCom.Configuration.Current._32bitRegs);
        }
    }
}
