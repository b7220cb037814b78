/*
 * Supplies fixed sample settings for the web settings code: two sources, three folders, a list of
 * USB id strings and four USB device entries. Each source lists folder ids that are keys of
 * Folders, so looking up a source's FolderIds in Folders finds every entry. All members are static
 * fields built once, when the type is first used. No method is declared, so callers read the
 * collections directly.
 */
using InternalTypes.WebSettings;
using AppService.USB;
using System.Text;

namespace WebAppService.WebSettings
{
    /// <summary>
    /// Static readonly fixes only the field references. The dictionaries, lists and settings
    /// objects stay mutable, so a change made by one caller is seen by every later reader in the
    /// same process.
    /// </summary>
    public class WebSettingsTestData
    {
        /// <summary>
        /// Each key matches its Uuid. Folder "white" appears under both sources, "black" only under
        /// test1 and "green" only under test2, which gives one shared folder and one unique folder
        /// per source.
        /// </summary>
        public static readonly Dictionary<string, SourceSettings> Sources = new Dictionary<string, SourceSettings>()
        {
            {
                "test1",
                new SourceSettings()
                {
                    Uuid = "test1",
                    FolderIds = new List<string>{"white", "black"}
                }
            },
            {
                "test2",
                new SourceSettings()
                {
                    Uuid = "test2",
                    FolderIds = new List<string>{ "white", "green" }
                }
            }
        };

        /// <summary>
        /// Black and white carry an image with MimeType image/png. Green has a null Image, an empty
        /// MimeType and Label "N/A", covering a folder without an image. Image holds the ASCII
        /// bytes of the Base64 text itself, not the decoded image bytes.
        /// </summary>
        public static readonly Dictionary<string, FolderSettings> Folders = new Dictionary<string, FolderSettings>()
        {
            {
                "black",
                new FolderSettings()
                {
                    FolderId = "black",
                    Label = "bT.png",
                    Image = Encoding.ASCII.GetBytes("iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAIAAAAlC+aJAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAAjSURBVGhD7cEBDQAAAMKg909tDwcEAAAAAAAAAAAAAACcqwEwQAABDGBv9QAAAABJRU5ErkJggg=="),
                    MimeType = "image/png"
                }
            },
            {
                "white",
                new FolderSettings()
                {
                    FolderId = "white",
                    Label = "wT.png",
                    Image = Encoding.ASCII.GetBytes("iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAIAAAAlC+aJAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAABiSURBVGhD7c+xDcAwDMAwN///7C75gQggLpr17e687Nw+qwGtAa0BrQGtAa0BrQGtAa0BrQGtAa0BrQGtAa0BrQGtAa0BrQGtAa0BrQGtAa0BrQGtAa0BrQGtAa0BrQFr5gdyqgN93fNT7QAAAABJRU5ErkJggg=="),
                    MimeType = "image/png"
                }
            },
            {
                "green",
                new FolderSettings()
                {
                    FolderId = "green",
                    Label = "N/A",
                    Image = null,
                    MimeType = String.Empty
                }
            }
        };

        /// <summary>
        /// None of these strings equals an Info.Id in UsbSettingsList, which uses "1" to "4", so
        /// the two lists are not linked by id.
        /// </summary>
        public static readonly List<string> UsbIds = new List<string>()
        {
            "usb1",
            "usb2",
            "usb3",
            "unknown"
        };

        /// <summary>
        /// All four entries use UsbRule.FollowFocus. Family and Class are set independently of each
        /// other, for example the first entry pairs MouseAndKeyboard with Audio.
        /// </summary>
        public static readonly List<UsbDeviceSettings> UsbSettingsList = new List<UsbDeviceSettings>()
        {
            new UsbDeviceSettings()
            {
                // In the first three entries Id, DeviceId and SerialNumber carry the same number.
                // The fourth breaks that pattern, with SerialNumber "5" against Id "4".
                Info = new UsbDeviceInfo()
                {
                    Id = "1",
                    DeviceId = 1,
                    Family = UsbFamilyId.MouseAndKeyboard,
                    Class = UsbClassId.Audio,
                    Manufacturer = "matrox",
                    Model = "1",
                    SerialNumber = "1",
                },
                Rule = UsbRule.FollowFocus
            },
            new UsbDeviceSettings
            {
                Info = new UsbDeviceInfo()
                {
                    Id = "2",
                    DeviceId = 2,
                    Family = UsbFamilyId.Storage,
                    Class = UsbClassId.HumanInterfaceDevice,
                    Manufacturer = "matro",
                    Model = "1",
                    SerialNumber = "2",
                },
                Rule = UsbRule.FollowFocus
            },
            new UsbDeviceSettings
            {
                Info = new UsbDeviceInfo()
                {
                    Id = "3",
                    DeviceId = 3,
                    Family = UsbFamilyId.Others,
                    Class = UsbClassId.Storage,
                    Manufacturer = "mat",
                    Model = "1",
                    SerialNumber = "3",
                },
                Rule = UsbRule.FollowFocus
            },
            new UsbDeviceSettings
            {
                Info = new UsbDeviceInfo()
                {
                    Id = "4",
                    DeviceId = 4,
                    Family = UsbFamilyId.Others,
                    Class = UsbClassId.Custom,
                    Manufacturer = "trox",
                    Model = "2",
                    SerialNumber = "5",
                },
                Rule = UsbRule.FollowFocus
            }
        };
    }
}
