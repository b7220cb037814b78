using Microsoft.AspNetCore.Mvc;

namespace ServiceCommon.Extensions;

/// <summary>
/// Various common extension methods for services and components
/// </summary>
public static class CommonExtensions
{
    /// <summary>
    /// Retrieves the hostname or IP address of the client that made the HTTP request.
    /// </summary>
    /// <param name="controller">The controller instance.</param>
    /// <returns>The hostname or IP address of the client, or "Unknown Address" if not available.</returns>
    public static string GetHostName(this ControllerBase controller)
    {
        // StringValues.ToString joins repeated header values with commas. A missing header yields
        // an empty string.
        var forwardedFor = controller.Request.Headers["X-Forwarded-For"].ToString();
        // Only empty is checked, so a whitespace header is returned unchanged.
        return string.IsNullOrEmpty(forwardedFor) ? "Unknown Address" : forwardedFor;
    }
}
