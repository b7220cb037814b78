/*
 * Exposes read-only access to audio signal information keyed by an integer.
 */
using InternalTypes;
using InternalTypes.Signal;

using System.Collections.Generic;

namespace AppService.Audio
{
	public interface IAudioManagerGetters
	{
		Dictionary<int, AudioSignalInfo> AudioSignalInfoList { get; }
	}
}
