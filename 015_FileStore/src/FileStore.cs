/*
 * Keeps one value of T in memory and writes it through a persister when a timer fires. The
 * constructor rejects types with settable non-init properties, then loads the stored value or
 * falls back to new T(). Each assignment to Value resets the timer, and the timer's action saves
 * the current value; ForceSave saves at once.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace FileStore;

public sealed class FileStore<T> : IFileStore<T>
    where T : new()
{
    private readonly ILogger logger;
    private readonly IStorePersister persister;
    private readonly IStoreTimer persistTimer;
    private T value;

    public FileStore(IStorePersister persister, IStoreTimerFactory timerFactory, TimeSpan idleSaveInterval,
        ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.CreateLogger<FileStore<T>>();
        this.persister = persister;

        // Runs before loading, so an unsupported type fails at construction.
        ValidateTypeIsImmutableRecord(typeof(T));

        if (this.persister.Load(out T? storedValue))
        {
            logger.LogTrace("{PersistedDataType} loaded from file.", typeof(T));
            value = storedValue;
        }
        else
        {
            logger.LogWarning("{PersistedDataType} file missing or load failed - creating default instance.",
                typeof(T));
            value = new T();
        }

        // Passes half the interval as the reset delay and the full interval as the maximum; for 10
        // s that is 5 s and 10 s.
        persistTimer = timerFactory.Create(SaveFile, idleSaveInterval.Divide(2), idleSaveInterval);
    }

    public T Value
    {
        get => value;
        set
        {
            if (value is null)
            {
                logger.LogError("Assigning null to the {PersistedDataType} FileStore, which is forbidden! Value NOT updated.",
                    typeof(T));
                return;
            }

            this.value = value;
            // Only replacing the whole value schedules a save, which is why the constructor
            // demands init-only properties.
            persistTimer.Reset();
        }
    }

    public string FileLocation => persister.Location;

    /// <summary>
    /// Only the timer is disposed and no final save happens here, so call ForceSave first to keep
    /// pending changes.
    /// </summary>
    public void Dispose()
    {
        (persistTimer as IDisposable)?.Dispose();
    }

    public void ForceSave()
    {
        SaveFile();
    }

    private static void ValidateTypeIsImmutableRecord(Type type)
    {
        ValidateTypeIsImmutableRecord(type, new HashSet<Type>());
    }

    private static void ValidateTypeIsImmutableRecord(Type type, HashSet<Type> visited)
    {
        // The visited set ends the recursion on types that refer back to themselves and skips
        // types already checked.
        if (!visited.Add(type))
        {
            return;
        }

        var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
        foreach (var property in properties)
        {
            if (property.CanWrite)
            {
                // An init accessor carries IsExternalInit as a required modifier on its return
                // parameter; a plain set accessor does not.
                var requiredCustomModifiers = property.SetMethod!.ReturnParameter
                    .GetRequiredCustomModifiers();

                if (!requiredCustomModifiers.Contains(typeof(IsExternalInit)))
                {
                    throw new InvalidOperationException(
                        $"The FileStore holds a writable property named" +
                        $" {property.DeclaringType?.FullName ?? string.Empty}.{property.Name}. FileStore doesn't support such a type because" +
                        $" the backing file update depends on the replacement of the whole object in FileStore.Value. Use an immutable record," +
                        $" where all properties are {{ get; init; }} and use the 'with' syntax to update the record in the FileStore.");
                }
            }

            // Recursion follows only property types that have a method named <Clone>$, which C#
            // records carry; other property types are not inspected.
            if (property.PropertyType.GetMethods().Any(m => m.Name == "<Clone>$"))
            {
                ValidateTypeIsImmutableRecord(property.PropertyType, visited);
            }
        }
    }

    private void SaveFile()
    {
        if (value is not null)
        {
            // The bool result is ignored, so a failed save is visible only in the persister's log.
            persister.Save(value);
        }
        else
        {
            logger.LogWarning("Saving file for {PersistedDataType} skipped because the value is null", typeof(T));
        }
    }
}
