/*
 * Tests that build a file store through factories rooted in the temp directory check its default
 * and updated values, exercise a timer's reset during its own callback, and round-trip a member
 * declared with an abstract type through a plain and an encrypted persister. The records at the
 * end are the stored shapes; the equality asserts rely on record value equality, which also
 * compares the nested record.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;
using Microsoft.Extensions.Logging;
using static Xunit.Assert;

namespace FileStore.Tests;

public class FileStoreTest
{
    private readonly ILoggerFactory loggerFactory;
    public FileStoreTest()
    {
        loggerFactory = LoggerFactory.Create(builder =>
        {
            builder.AddConsole();
        });
    }

    [Fact]
    public void ShowHowToUseAllThis()
    {
        var filename = Path.GetTempFileName();
        // The temp file is deleted so only its unique name is used, and the store is created with
        // no file present; the test then expects default values.
        File.Delete(filename);
        var persFactory = new StorePersisterFactory(loggerFactory, Path.GetDirectoryName(filename));
        var timerFactory = new StoreTimerFactory();
        var x = new FileStoreFactory(persFactory, timerFactory, loggerFactory);
        using IFileStore<SampleSettings> store = x.Create<SampleSettings>(Path.GetFileName(filename), TimeSpan.FromMilliseconds(50));
        Assert.Equal(new SampleSettings(), store.Value);
    }

    [Fact]
    public void ShowHowToUpdateTheData()
    {
        var filename = Path.GetTempFileName();
        File.Delete(filename);
        var persFactory = new StorePersisterFactory(loggerFactory, Path.GetDirectoryName(filename));
        var timerFactory = new StoreTimerFactory();
        var x = new FileStoreFactory(persFactory, timerFactory, loggerFactory);
        using IFileStore<SampleSettings> store = x.Create<SampleSettings>(Path.GetFileName(filename), TimeSpan.FromMilliseconds(50));
        // Init-only properties cannot change on the current instance, so `with` copies the value
        // with one property changed and the copy is assigned back through the setter.
        store.Value = store.Value with { TemperatureAlarmTrigger = 85 };
        Assert.Equal(new SampleSettings { TemperatureAlarmTrigger = 85 }, store.Value);
    }

    [Fact]
    public void AChangeMadeWhileTheSaveRunsIsSavedAtTheNextTick()
    {
        var saves = 0;
        using var savedAgain = new System.Threading.ManualResetEventSlim();
        // Declared before construction so the callback can reach the timer it belongs to.
        StoreTimer? timer = null;
        timer = new StoreTimer(() =>
        {
            // The first save sees a change arrive while it runs, as the store's setter resets the timer.
            if (++saves == 1) timer!.Reset();
            else savedAgain.Set();
        }, TimeSpan.FromMilliseconds(20), TimeSpan.FromMinutes(1));
        using (timer)
        {
            timer.Reset();
            // The event is set only on the second callback, so passing proves the reset made
            // inside the first callback led to another run; the two-second bound makes a missing
            // run fail instead of hanging.
            Assert.True(savedAgain.Wait(TimeSpan.FromSeconds(2)));
        }
    }

    [Fact]
    public void AMemberStoredAsADerivedTypeLoadsBackAsThatType()
    {
        var filename = Path.GetTempFileName();
        // The temp file is kept here; both persisters reuse its name in turn and it is deleted
        // after the loop.
        var persisterFactory = new StorePersisterFactory(loggerFactory, Path.GetDirectoryName(filename));
        // The receiver keeps its automatic connection behind an abstract member in the same way.
        foreach (var persister in new[] { persisterFactory.Create(Path.GetFileName(filename)), persisterFactory.CreateEncrypted(Path.GetFileName(filename), new byte[32], new byte[16]) })
        {
            Assert.True(persister!.Save(new SampleConnection { Settings = new SampleAutomaticSettings { SourceId = "tx1" } }));
            Assert.True(persister.Load(out SampleConnection? loaded));
            // IsType requires the exact type and returns it cast, so the member must come back as
            // the derived record, not merely as some settings value.
            Assert.Equal("tx1", Assert.IsType<SampleAutomaticSettings>(loaded.Settings).SourceId);
        }
        File.Delete(filename);
    }

    public record SampleConnection
    {
        public SampleConnectionSettings? Settings { get; init; }
    }

    public abstract record SampleConnectionSettings;

    public record SampleAutomaticSettings : SampleConnectionSettings
    {
        public string SourceId { get; init; } = string.Empty;
    }

    public record SampleSettings
    {
        public bool IsEnabled { get; init; } = false;
        public int TemperatureAlarmTrigger { get; init; } = 80;
        public SampleInnerSettings Inner { get; init; } = new();
    }

    public record SampleInnerSettings
    {
        public int MinTempAlarmTrigger { get; init; } = 55;
        public string Name { get; init; } = string.Empty;
    }
}
