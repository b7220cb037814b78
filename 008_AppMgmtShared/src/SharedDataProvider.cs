/*
 * Keeps a small SharedData record cached in memory and persisted as JSON in SharedData.json under
 * a root folder. TryGetSharedData loads the file lazily the first time nothing is cached. Each
 * setter loads the record or creates a default one, replaces it with a modified copy marked
 * IsDataSet, and writes it back. File reads and writes retry up to three times on IOException,
 * pausing 75 ms between attempts. One lock object guards loading, updating and saving.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Text.Json;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace AppMgmtShared
{
    /// <summary>
    /// Provide access to some shared data.
    /// </summary>
    public class SharedDataProvider : ISharedDataGetter, ISharedDataSetter
    {
        #region Fields

        /// <summary>
        /// Full path of the JSON file, fixed in the constructor; every read and write targets it.
        /// </summary>
        private readonly string sharedDataFilePath = string.Empty;

        /// <summary>
        /// The logger available for use.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// The populated shared data.
        /// </summary>
        private SharedData? sharedData;
        /// <summary>
        /// Setters hold this lock while PopulateSharedData and SaveSharedData take it again on the
        /// same thread, which works because C# lock is re-entrant.
        /// </summary>
        private readonly object syncLock = new();

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="logger">A logger.</param>
        /// <param name="rootFolder">The AppCache root folder where information is kept.</param>
        public SharedDataProvider(ILogger<SharedDataProvider> logger, string rootFolder)
        {
            this.logger = logger;
            // The file name is fixed; only the folder comes from the caller.
            this.sharedDataFilePath = Path.Combine(rootFolder, "SharedData.json");
        }

        #region Implementation Details

        /// <summary>
        /// Try to get the populated shared data.
        /// </summary>
        /// <param name="sharedData">The shared data.</param>
        /// <returns><c>true</c> if shared data is available, <c>false</c> otherwise.</returns>
        public bool TryGetSharedData([NotNullWhen(true)] out SharedData? sharedData)
        {
            // The file is read only while nothing is cached, so once a record is held, later
            // changes to the file are not picked up here.
            if (this.sharedData is null)
            {
                PopulateSharedData();
            }

            // When the file is absent or could not be read or parsed, this passes back null and
            // the method returns false.
            sharedData = this.sharedData;
            return (this.sharedData is not null);
        }

        /// <summary>
        /// Set the device label.
        /// </summary>
        /// <param name="deviceLabel">The device label.</param>
        public void SetDeviceLabel(string deviceLabel)
        {
            lock (syncLock)
            {
                var working = GetSharedDataOrDefault();
                // The with expression builds a new record that keeps the current
                // ControlInterfaceName, so the cached instance is replaced rather than changed in
                // place; IsDataSet becomes true even when starting from a fresh default.
                sharedData = working with { IsDataSet = true, DeviceLabel = deviceLabel };
                // Saving inside the lock keeps the file in step with the value just cached.
                SaveSharedData();
            }

        }
        /// <summary>
        /// Set the control interface name.
        /// </summary>
        /// <param name="controlInterfaceName">The control interface name.</param>
        public void SetControlInterfaceName(string controlInterfaceName)
        {
            lock(syncLock)
            {
                var working = GetSharedDataOrDefault();
                // Same pattern as SetDeviceLabel, keeping the current DeviceLabel.
                sharedData = working with { IsDataSet = true, ControlInterfaceName = controlInterfaceName };
                SaveSharedData();
            }

        }

        /// <summary>
        /// Get the populated or default shared data.
        /// </summary>
        /// <returns>The <see cref="SharedData"/>.</returns>
        /// <remarks>This method requires that <see cref="syncLock"/> is held by the 
        /// caller to properly protect object state.</remarks>
        private SharedData? GetSharedDataOrDefault()
        {
            if (sharedData is null)
            {
                PopulateSharedData();
                // A missing, unreadable or unparsable file leaves null, so a default record is
                // created with IsDataSet false and both strings empty.
                if (sharedData is null)
                {
                    sharedData = new SharedData();
                    logger.LogInformation("Creating a new shared data instance.");
                }
            }
            return sharedData;
        }

        /// <summary>
        /// Attempt to populated the shared data.
        /// </summary>
        private void PopulateSharedData()
        {
            // A missing file clears any cached value, and this check runs before the lock is
            // taken.
            if (!File.Exists(sharedDataFilePath))
            {
                sharedData = null;
                return;
            }

            lock (syncLock)
            {
                string? sharedDataString = null;
                // Worked example: on repeated IOException, the attempts with tries 3 and 2 log a
                // trace and sleep, the attempt with tries 1 logs an error, tries then reaches 0
                // and the loop ends with the string still null.
                int tries = 3;
                while (tries > 0)
                {
                    try
                    {
                        sharedDataString = File.ReadAllText(sharedDataFilePath);
                        break;
                    }
                    catch (IOException ioEx)
                    {
                        if (tries > 1)
                        {
                            logger.LogTrace("Error occurred when attempting to read shared data file {FilePath}', retrying after a delay.",
                                sharedDataFilePath);
                            Thread.Sleep(TimeSpan.FromMilliseconds(75));
                        }
                        else
                        {
                            logger.LogError(ioEx, "Error occurred when attempting to read shared data file {FilePath}', failed after 3 attempts.",
                                sharedDataFilePath);
                            sharedData = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception other than IOException stops at once without a retry.
                        logger.LogError(ex, "Failed to read shared data file {FilePath}.",
                            sharedDataFilePath);
                        sharedData = null;
                        return;
                    }
                    tries--;
                }

                // Reached after three failed reads; sharedData was already cleared on the last
                // failure.
                if (sharedDataString is null)
                {
                    return;
                }


                try
                {
                    // A JSON literal null deserializes to null, which leaves nothing cached.
                    var deserializedData = JsonSerializer.Deserialize<SharedData>(sharedDataString);
                    sharedData = deserializedData;
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to deserialize shared data.");
                    sharedData = null;
                }
            }
        }

        /// <summary>
        /// Save the local shared data.
        /// </summary>
        private void SaveSharedData()
        {
            lock (syncLock)
            {
                // With no cached record there is nothing to write, and the file is left as it is.
                if (sharedData is null)
                {
                    return;
                }

                string sharedDataText;
                try
                {
                    sharedDataText = JsonSerializer.Serialize(sharedData);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to serialize shared data.");
                    return;
                }

                // Same retry scheme as reading; after a third IOException the cached record is
                // kept, so memory and file can differ until the next successful save.
                int tries = 3;
                while (tries > 0)
                {
                    try
                    {
                        File.WriteAllText(sharedDataFilePath, sharedDataText);
                        break;
                    }
                    catch (IOException ioEx)
                    {
                        if (tries > 1)
                        {
                            logger.LogTrace("Error occurred when attempting to write shared data file {FilePath}', retrying after a delay.",
                                sharedDataFilePath);
                            Thread.Sleep(TimeSpan.FromMilliseconds(75));
                        }
                        else
                        {
                            logger.LogError(ioEx, "Error occurred when attempting to write shared data file {FilePath}', failed after 3 attempts.",
                                sharedDataFilePath);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to write shared data file {FilePath}.",
                            sharedDataFilePath);
                        // Any other write failure clears the cache, so the next access reloads
                        // from whatever the file holds.
                        sharedData = null;
                        return;
                    }
                    tries--;
                }
            }
        }

        #endregion
    }
}
