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
        // GetTempFileName creates an empty file; deleting it leaves a unique name with no file
        // behind, so the store starts from a missing file rather than an empty one.
        File.Delete(filename);
        var persFactory = new StorePersisterFactory(loggerFactory, Path.GetDirectoryName(filename));
        var timerFactory = new StoreTimerFactory();
        var x = new FileStoreFactory(persFactory, timerFactory, loggerFactory);
        using IFileStore<SampleSettings> store = x.Create<SampleSettings>(Path.GetFileName(filename), TimeSpan.FromMilliseconds(50));
        // Record equality compares members by value, so this passes only if the fresh store holds
        // all defaults, including an Inner equal to a new SampleInnerSettings.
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
        // Records are immutable, so the change is a copy made with "with" and assigned back
        // through the setter.
        store.Value = store.Value with { TemperatureAlarmTrigger = 85 };
        Assert.Equal(new SampleSettings { TemperatureAlarmTrigger = 85 }, store.Value);
    }

    public record SampleSettings
    {
        public bool IsEnabled { get; init; } = false;
        public int TemperatureAlarmTrigger { get; init; } = 80;
        /// <summary>
        /// Inner is a record too, so equality recurses into it by value.
        /// </summary>
        public SampleInnerSettings Inner { get; init; } = new();
    }

    public record SampleInnerSettings
    {
        public int MinTempAlarmTrigger { get; init; } = 55;
        public string Name { get; init; } = string.Empty;
    }
}
