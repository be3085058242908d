/*
 * Exercises the signal mapping library with xUnit. Most tests write the Table XML into the base
 * directory and load it back. They then check the loaded rows, lookups with wildcards and the
 * Unknown fallback, failure exceptions, text and bit conversion, the PrintSignal dump and log4net
 * error logging. Each LoadTable call rewrites TestTable.xml, and the PrintSignal test changes
 * process-wide app settings.
 */
namespace StateSignalMapping.Tests
{
    using System;
    using System.Collections;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using log4net;
    using log4net.Appender;
    using log4net.Config;
    using log4net.Core;
    using Xunit;

    public enum LockState
    {
        Locked,
        Unlocked,
        [Unknown]
        Unknown
    }

    public enum DoorState
    {
        Open,
        Closed
    }

    public class MappingTests
    {
        /// <summary>
        /// Three rows: two for LockState and one for DoorState. The Locked assertion below expects
        /// the lowercase "locked" to resolve, and the second row is shorter than the three-bit
        /// readings it is tested against.
        /// </summary>
        private const string Table = @"<ArrayOfSignalEnumMapping>
  <SignalEnumMapping><Signal><SignalString>1x0</SignalString></Signal>
    <EnumType>StateSignalMapping.Tests.LockState, StateSignalMapping.Tests</EnumType><EnumStringValue>locked</EnumStringValue></SignalEnumMapping>
  <SignalEnumMapping><Signal><SignalString>X1</SignalString></Signal>
    <EnumType>StateSignalMapping.Tests.LockState, StateSignalMapping.Tests</EnumType><EnumStringValue>Unlocked</EnumStringValue></SignalEnumMapping>
  <SignalEnumMapping><Signal><SignalString>100</SignalString></Signal>
    <EnumType>StateSignalMapping.Tests.DoorState, StateSignalMapping.Tests</EnumType><EnumStringValue>Closed</EnumStringValue></SignalEnumMapping>
</ArrayOfSignalEnumMapping>";

        private static PlatformSignalMapping LoadTable()
        {
            // Writes into AppContext.BaseDirectory but passes only the file name, so loading
            // succeeds only if relative paths are resolved against that folder.
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "TestTable.xml"), Table);
            return XmlTableLoader.LoadMappingTable("TestTable.xml");
        }

        private static BitArray Bits(string signals)
        {
            return Signals.ConvertStringToBitArray(signals);
        }

        [Fact]
        public void LoadMappingTable_RelativePath_ReadsRowsFromLibraryFolder()
        {
            var table = LoadTable();

            Assert.Equal(3, table.Count);
            Assert.Equal("X1", table[1].Signal.SignalString);
            Assert.Equal("StateSignalMapping.Tests.DoorState, StateSignalMapping.Tests", table[2].EnumType);
            Assert.Equal("Closed", table[2].EnumStringValue);
        }

        [Fact]
        public void LoadMappingTable_MissingOrMalformedFile_ThrowsNamingFullPath()
        {
            var exception = Assert.Throws<Exception>(() => XmlTableLoader.LoadMappingTable("NoSuchTable.xml"));

            // The message must carry the fully resolved path, not just the name that was passed
            // in.
            Assert.Contains(Path.Combine(AppContext.BaseDirectory, "NoSuchTable.xml"), exception.Message);

            var malformed = Path.Combine(AppContext.BaseDirectory, "MalformedTable.xml");
            File.WriteAllText(malformed, "<ArrayOfSignalEnumMapping>");
            Assert.Throws<Exception>(() => XmlTableLoader.LoadMappingTable(malformed));
            // Opening the file exclusively throws if a handle from the failed load is still open,
            // so this checks that the loader closed it.
            new FileStream(malformed, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void GetState_MapsFirstMatchingRowOfTheTypeElseUnknown()
        {
            var table = LoadTable();

            // Traced: 110 against 1x0 matches, with x as a wildcard. It would also match X1 on its
            // first two bits, but the earlier row wins.
            Assert.Equal(LockState.Locked, table.GetState<LockState>(Bits("110")));
            // 011 fails 1x0 on its first bit, then matches X1 on its first two bits.
            Assert.Equal(LockState.Unlocked, table.GetState<LockState>(Bits("011")));
            // 001 fails both rows, so the member marked Unknown is returned.
            Assert.Equal(LockState.Unknown, table.GetState<LockState>(Bits("001")));
            // 100 would also fit the LockState row 1x0; only rows whose EnumType is DoorState
            // count.
            Assert.Equal(DoorState.Closed, table.GetState<DoorState>(Bits("100")));
        }

        [Fact]
        public void GetState_Failures_ThrowAndTryGetStateGivesFalse()
        {
            var table = LoadTable();

            // DoorState has no member marked Unknown, so a miss throws, and the message names the
            // type.
            var exception = Assert.Throws<Exception>(() => table.GetState<DoorState>(Bits("001")));
            Assert.Contains("DoorState", exception.Message);
            Assert.Throws<Exception>(() => table.GetState<LockState>(new BitArray(0)));
            // A type argument that is not an enum gives InvalidOperationException rather than the
            // plain Exception above.
            Assert.Throws<InvalidOperationException>(() => table.GetState<int>(Bits("100")));

            DoorState state;
            // On a miss TryGetState returns false instead of throwing, and state stays at default,
            // which is Open.
            Assert.False(table.TryGetState(Bits("001"), out state));
            Assert.Equal(default(DoorState), state);
            Assert.True(table.TryGetState(Bits("100"), out state));
            Assert.Equal(DoorState.Closed, state);
        }

        [Fact]
        public void TryGetEnumWithAttribute_FindsMarkedMemberOrNone()
        {
            var lockState = LockState.Locked;
            // The ref argument is overwritten with the marked member.
            Assert.True(PlatformSignalMapping.TryGetEnumWithAttribute<LockState, UnknownAttribute>(ref lockState));
            Assert.Equal(LockState.Unknown, lockState);

            var doorState = DoorState.Open;
            Assert.False(PlatformSignalMapping.TryGetEnumWithAttribute<DoorState, UnknownAttribute>(ref doorState));

            var number = 0;
            // A type argument that is not an enum throws instead of returning false.
            Assert.Throws<InvalidOperationException>(() => PlatformSignalMapping.TryGetEnumWithAttribute<int, UnknownAttribute>(ref number));
        }

        [Fact]
        public void GetState_WithPrintSignalOn_AppendsReadingToSignalValues()
        {
            var table = LoadTable();
            // AppSettings is shared by the whole process, so the finally block switches it back
            // even if the lookup throws.
            ConfigurationManager.AppSettings.Set("PrintSignal", "true");
            try
            {
                table.GetState<LockState>(Bits("10110"));
            }
            finally
            {
                ConfigurationManager.AppSettings.Set("PrintSignal", "false");
            }

            // The dump goes to the current working directory, not the base directory used for
            // tables.
            Assert.Contains("10110", File.ReadAllText(Path.Combine(Directory.GetCurrentDirectory(), "SignalValues.txt")));
        }

        [Fact]
        public void Signals_ConvertBetweenTextAndBitArrays()
        {
            // Both x and X become false bits.
            Assert.Equal(new[] { true, false, false, true }, Bits("1xX1").Cast<bool>());
            // Wildcards do not survive a round trip: 1xX1 comes back as 1001.
            Assert.Equal("1001", Signals.ConvertBitArrayToString(Bits("1xX1")));
            Assert.Equal("01", Signals.ConvertBitArrayToString(new Signals { SignalString = "01" }.SignalsArray));
            // Empty and null text both give null rather than an empty array.
            Assert.Null(Bits(""));
            Assert.Null(Bits(null));
            // A character such as a is rejected with an exception.
            Assert.Throws<Exception>(() => Bits("1a0"));
        }

        [Fact]
        public void Errors_GoToLog4net()
        {
            var appender = new MemoryAppender();
            // Attaching a MemoryAppender to the repository of the loader's assembly captures the
            // events the loader logs.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(XmlTableLoader).Assembly), appender);

            Assert.Throws<Exception>(() => XmlTableLoader.LoadMappingTable("NoSuchTable.xml"));

            // The failed load must log at Error level, naming the missing file.
            Assert.Contains(appender.GetEvents(), e => e.Level == Level.Error && e.RenderedMessage.Contains("NoSuchTable.xml"));
        }
    }
}
