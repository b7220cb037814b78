/*
 * Wraps an EDID byte buffer and exposes its manufacturer, model, serial number and preferred
 * timing as lazily computed properties. The constructor hands the buffer to an Edid instance. Each
 * getter queries that instance on first access, cuts decoded text at the first null character and
 * caches the result in a backing field. When a query fails, the getter caches an empty string or a
 * default timing instead. A failed load pre-fills the manufacturer, model and preferred-mode
 * fields, so those getters skip querying.
 */
using System.Text;

namespace EdidParser;

public class EdidParser
{
	private string manufacturerName;
	private string modelName;
	private string serialNumber;
	private VidParamTimingGeneric preferredMode;
	private readonly Edid edidInfo = new Edid();
	
	public bool InitializationFailed { get; private set; }

	public EdidParser(byte[] edidBuffer)
	{
		bool initializationSuccessful = edidInfo.SetEdidBuffer(ref edidBuffer, (uint)edidBuffer.Length);
		if (!initializationSuccessful)
		{
			// The serial number field stays null here, so SerialNumber still queries edidInfo
			// after a failed load.
			InitializationFailed = true;
			manufacturerName = string.Empty;
			modelName = string.Empty;
			preferredMode = new VidParamTimingGeneric();
		}
	}

	public string ManufacturerName
	{
		get
		{
			// Null means not yet computed; an empty string is also cached on failure, so the query
			// runs at most once.
			if (manufacturerName == null)
			{
				var nameBuffer = new byte[128];
				if (edidInfo.GetManufacturerName(ref nameBuffer) != 0)
				{
					var str = Encoding.UTF8.GetString(nameBuffer, 0, nameBuffer.Length);
					// All 128 bytes are decoded, so the text is cut at the first null; without
					// one, the trailing bytes stay.
					int nullCharacterIndex = str.IndexOf('\0');
					if (nullCharacterIndex != -1)
					{
						str = str.Substring(0, nullCharacterIndex);
					}
					manufacturerName = str;
				}
				else
				{
					manufacturerName = string.Empty;
				}
			}

			return manufacturerName;
		}
	}

	public string ModelName
	{
		get
		{
			if (modelName == null)
			{
				var nameBuffer = new byte[128];
				if (edidInfo.GetMonitorName(ref nameBuffer, (uint)nameBuffer.Length))
				{
					var str = Encoding.UTF8.GetString(nameBuffer, 0, nameBuffer.Length);
					int nullCharacterIndex = str.IndexOf('\0');
					if (nullCharacterIndex != -1)
					{
						str = str.Substring(0, nullCharacterIndex);
					}
					modelName = str;
				}
				else
				{
					modelName = string.Empty;
				}
			}
			
			return modelName;
		}
	}

	public string SerialNumber
	{
		get
		{
			if (serialNumber == null)
			{
				var nameBuffer = new byte[128];
				try
				{
					if (edidInfo.GetMonitorSerialNumber(ref nameBuffer, (uint)nameBuffer.Length))
					{
						var str = Encoding.UTF8.GetString(nameBuffer, 0, nameBuffer.Length);
						int nullCharacterIndex = str.IndexOf('\0');
						if (nullCharacterIndex != -1)
						{
							str = str.Substring(0, nullCharacterIndex);
						}
						serialNumber = str;
					}
					else
					{
						// Used when no serial text is found; zero counts as absent and gives an
						// empty string rather than "0".
						uint number = edidInfo.GetSerialNumber();
						if (number != 0)
						{
							serialNumber = number.ToString();
						}
						else
						{
							serialNumber = string.Empty;
						}
					}
				}
				catch (System.ArgumentNullException)
				{
					serialNumber = string.Empty;
				}
			}
			
			return serialNumber;
		}
	}

	public VidParamTimingGeneric PreferredMode
	{
		get
		{
			if (preferredMode == null)
			{
				var preferredModeInfo = new VidParamTimingGeneric();
				bool success = edidInfo.GetPreferredMode(preferredModeInfo);
				if (success)
				{
					preferredMode = preferredModeInfo;
				}
				else
				{
					// A new default instance replaces the possibly partly filled one, and it is
					// still cached so the query is not repeated.
					preferredMode = new VidParamTimingGeneric();
				}
			}
			
			return preferredMode;
		}
	}
}
