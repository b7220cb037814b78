/*
 * Reads and rewrites the NTP server list in config text passed in as a string. Parsing takes the
 * first line containing "NTP=" that is not a FallbackNTP line, even if commented out, and splits
 * its value on spaces. Updating replaces that same line and blanks FallbackNTP.
 */
using FrameworkExt;
using LinuxExt.FilePath.Interface;
using Microsoft.Extensions.Logging;

namespace LinuxExt.FilePath;

public class TimesyncdConfigOperations : ITimesyncdConfigOperations
{
  readonly ILogger logger;

  public TimesyncdConfigOperations(ILogger<TimesyncdConfigOperations> logger)
  {
    this.logger = logger;
  }

  public List<string> ParseTimesyncdConfig(string fileContent)
  {
    string TextAfterPrefix(string text, string prefix)
    {
      // Callers pass only lines containing the prefix, so IndexOf never returns -1 here.
      int index = text.IndexOf(prefix) + prefix.Length;
      return text[index..];
    }

    List<string> serversList = new();
    bool wroteNtpLine = false;
    string ntpServersString = string.Empty;

    string[] lines = fileContent.Split("\n");

    foreach(string l in lines)
    {
      var line = l;
      // "FallbackNTP=" also contains "NTP=", so it must be tested first.
      if(line.Contains("FallbackNTP="))
      {
        continue;
      }

      else if(line.Contains("NTP=") && !wroteNtpLine)
      {
        line = line.Trim();

        // A commented default such as "#NTP=a b" still yields servers.
        if(line.StartsWith('#'))
          line = line[1..];
        
        line = TextAfterPrefix(line, "NTP=").Trim();


        // Example: "NTP=a.org b.org # main" becomes "a.org b.org".
        int index = line.IndexOf('#');
        if(index > -1)
        {
          line = line[0..index].TrimEnd();
        }

        if(line.Length > 0)
        {
          ntpServersString = line;
        }
        // Set even for an empty value, so later NTP lines are ignored.
        wroteNtpLine = true;
      }
    }

    // build list
    if(!ntpServersString.IsNullOrEmpty())
    {
      serversList.AddRange(ntpServersString.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
    }

    return serversList;
  }


  /// <summary>
  /// Set the NTP server list to those in the servers param.
  /// </summary>
  public (bool updateSuccessful, string transformedContent) UpdateTimesyncdConfig(string fileContent, List<string> servers)
  {
    logger.LogDebug("Writing NTP servers to device...");

    bool wroteNtpLine = false;
    string result = string.Empty;
    string[] lines = fileContent.Split("\n");

    foreach(string s in lines)
    {
      string line = s;
      if(line.Contains("FallbackNTP="))
      {
        // clear out FallbackNTP
        line = "FallbackNTP=";
      }
      else if(!wroteNtpLine && line.Contains("NTP="))
      {
        // replace NTP line
        line = "NTP=" + string.Join(" ", servers ?? new());
        // A commented "#NTP=" line is replaced uncommented.
        wroteNtpLine = true;
      }

      // append line to result
      result += line + "\n";
    }

    // The flag is false when no NTP line existed, and no line is then added.
    return new (wroteNtpLine, result);
  }
}
