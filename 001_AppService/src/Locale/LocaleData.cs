using System.Runtime.CompilerServices;
using InternalTypes.Locale;

namespace AppService.Locale;

/// <summary>
///     The domain data.
/// </summary>
public record LocaleData
{
	/// <summary>
	///     The empty domain data.
	/// </summary>
	public static LocaleData Empty { get; } = new LocaleData();


	/// <summary>
	///     Gets the keyboard layout.
	/// </summary>
	public KeyboardLayout KeyboardLayout { get; init; }
}
