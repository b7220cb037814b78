namespace LinuxExt.FilePath.Interface;

/// <summary>
/// Reads and rewrites the server list of a timesyncd.conf text.
/// </summary>
public interface ITimesyncdConfigOperations
{
    List<string> ParseTimesyncdConfig(string fileContent);

    (bool updateSuccessful, string transformedContent) UpdateTimesyncdConfig(string fileContent, List<string> servers);
}
