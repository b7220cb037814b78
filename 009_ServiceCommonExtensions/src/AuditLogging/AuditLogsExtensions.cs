using Microsoft.Extensions.Logging;

namespace ServiceCommon.Extensions.AuditLogging;

/// <summary>
/// Provides extension methods for audit logging.
/// </summary>
public static class AuditLogsExtensions
{
    /// <summary>
    /// The tag goes in as the first template argument instead of literal text. Each entry then
    /// starts with "[Audit]" and also carries the tag as a structured Audit property.
    /// </summary>
    private static readonly string AuditTag = "[Audit]";

    #region Success auditing

    // Success Auditing for user settings

    /// <summary>
    /// Logs a success audit message for a user setting change.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="settingsName">The name of the setting being changed.</param>
    /// <param name="username">The username of the user making the change.</param>
    /// <param name="origin">The origin of the change.</param>
    /// <param name="value">The new value of the setting.</param>  
    public static void LogSuccessAuditMessage(this ILogger logger, string settingsName, string username, string origin, object value)
    {
        // Placeholders bind to arguments in order, so renaming or reordering them changes which
        // argument lands in which property. value is taken as object so any setting type can be
        // logged.
        logger.LogInformation("{Audit} '{SettingsName}' has been successfully changed by {UserName} at {Origin} to '{Content}'.",
            AuditTag, settingsName, username, origin, value);
    }

    // Success auditing for service operation

    /// <summary>
    /// Logs a successful audit message for a service operation.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="operation">The description of the operation.</param>
    /// <param name="username">The username of the user making the request.</param>
    /// <param name="origin">The origin of the request.</param>
    public static void LogOperationSuccessAuditMessage(this ILogger logger, string operation, string username, string origin)
    {
        // This template uses {Username}, while the settings-change and entity templates use
        // {UserName}. Structured property keys follow the template text, so both spellings appear
        // in the output.
        logger.LogInformation("{Audit} Success of {Operation}, as requested by {Username} at {Origin}.", AuditTag, operation, username, origin);
    }

    /// <summary>
    /// Logs a successful audit message for a service operation.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="operation">The description of the operation.</param>
    /// <param name="settingsName">The name of the setting being changed.</param>
    /// <param name="username">The username of the user making the request.</param>
    /// <param name="origin">The origin of the request.</param>
    public static void LogOperationSuccessAuditMessage(this ILogger logger, string operation, string settingsName, string username, string origin)
    {
        // Unlike the failure overloads, settingsName is inserted as given between two spaces, with
        // no check for blank values.
        logger.LogInformation("{Audit} Success of {Operation} {SettingsName}, as requested by {Username} at {Origin}.", AuditTag, operation, settingsName, username, origin);
    }

    /// <summary>
    /// Logs a successful audit message for a service operation.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="operation">The description of the operation.</param>
    /// <param name="settingsName">The name of the setting being changed.</param>
    /// <param name="username">The username of the user making the request.</param>
    /// <param name="origin">The origin of the request.</param>
    /// <param name="info">Additional information.</param>
    public static void LogOperationSuccessAuditMessage(this ILogger logger, string operation, string settingsName, string username, string origin, string info)
    {
        logger.LogInformation("{Audit} Success of {Operation} {SettingsName}, as requested by {Username} at {Origin}. {Info}", AuditTag, operation, settingsName, username, origin, info);
    }

    #endregion

    #region Failure Auditing
    // Failure Auditing for user settings 

    /// <summary>
    /// Logs a failure audit message for a user setting change.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="settingsName">The name of the setting being changed.</param>
    /// <param name="username">The username of the user making the change.</param>
    /// <param name="origin">The origin of the change.</param>
    /// <param name="value">The new value of the setting.</param>    
    public static void LogFailureAuditMessage(this ILogger logger, string settingsName, string username, string origin, object value)
    {
        // Failures are logged at Information, the same level as successes. A minimum level above
        // Information therefore suppresses failure and success audits alike.
        logger.LogInformation("{Audit} Failed to change '{SettingsName}' as requested by {UserName} at {Origin} to '{Content}'.", 
            AuditTag, settingsName, username, origin, value);
    }

    /// <summary>
    /// Logs a failure audit message for a user setting change.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="settingsName">The name of the setting being changed.</param>
    /// <param name="username">The username of the user making the change.</param>
    /// <param name="origin">The origin of the change.</param>
    /// <param name="value">The new value of the setting.</param>  
    /// <param name="cause">The cause of the failure.</param>
    public static void LogFailureAuditMessage(this ILogger logger, string settingsName, string username, string origin, object value, string cause)
    {
        logger.LogInformation("{Audit} Failed to change '{SettingsName}' as requested by {UserName} at {Origin} to '{Content}' because {FailureCause}.", AuditTag, settingsName, username, origin, value, cause);
    }

    // Failure auditing for service operation

    /// <summary>
    /// Logs an operation failure audit message.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="operation">The operation being performed.</param>
    /// <param name="username">The username of the user performing the operation.</param>
    /// <param name="origin">The origin of the operation.</param>
    public static void LogOperationFailureAuditMessage(this ILogger logger, string operation, string username, string origin)
    {
        logger.LogInformation("{Audit} Failed {Operation}, as requested by {Username} at {Origin}.", AuditTag, operation, username, origin);
    }

    /// <summary>
    /// Logs an operation failure audit message.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="operation">The operation being performed.</param>
    /// <param name="settingsName">The name of the setting, if specified</param>
    /// <param name="username">The username of the user performing the operation.</param>
    /// <param name="origin">The origin of the operation.</param>
    public static void LogOperationFailureAuditMessage(this ILogger logger, string operation, string settingsName, string username, string origin)
    {
        // A null or whitespace settingsName becomes empty. Any other name gets one leading space,
        // so the text reads "Failed Delete, as requested" with no double gap when no name is
        // given.
        logger.LogInformation("{Audit} Failed {Operation}{SettingsName}, as requested by {Username} at {Origin}.", AuditTag, operation, string.IsNullOrWhiteSpace(settingsName) ? string.Empty : " " + settingsName, username, origin);
    }

    /// <summary>
    /// Logs an operation failure audit message.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="operation">The operation being performed.</param>
    /// <param name="settingsName">The name of the setting, if specified</param>
    /// <param name="username">The username of the user performing the operation.</param>
    /// <param name="origin">The origin of the operation.</param>
    /// <param name="info">Additional information about the operation</param>
    public static void LogOperationFailureAuditMessage(this ILogger logger, string operation, string settingsName, string username, string origin, string info)
    {
        // Blank-name handling is the same as the four-argument overload. Info follows a period and
        // a space, so an empty info leaves the message ending in a space.
        logger.LogInformation("{Audit} Failed {Operation}{SettingsName}, as requested by {Username} at {Origin}. {Info}", AuditTag, operation, string.IsNullOrWhiteSpace(settingsName) ? string.Empty : " " + settingsName, username, origin, info);
    }

    #endregion

    #region Denial Auditing
    // Denial Auditing for user settings 

    /// <summary>
    /// Logs a denial audit message for an invalid request when attempting to change a setting.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="settingsName">The name of the setting being changed.</param>
    /// <param name="username">The username of the user making the request.</param>
    /// <param name="origin">The origin of the request.</param>
    public static void LogDenialAuditMessageForInvalidRequest(this ILogger logger, string settingsName, string username, string origin)
    {
        logger.LogInformation("{Audit} Denied change to '{SettingsName}' as requested by {UserName} at {Origin}: invalid request body.", AuditTag, settingsName, username, origin);
    }

    /// <summary>
    /// Logs a denial audit message for an invalid request when attempting to change a setting.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="settingsName">The name of the setting being changed.</param>
    /// <param name="username">The username of the user making the request.</param>
    /// <param name="origin">The origin of the request.</param>
    /// <param name="cause">The cause of rejection.</param>
    public static void LogDenialAuditMessageForInvalidRequest(this ILogger logger, string settingsName, string username, string origin, string cause)
    {
        logger.LogInformation("{Audit} Denied change to '{SettingsName}' as requested by {UserName} at {Origin}: {DenialCause}.", AuditTag, settingsName, username, origin, cause);
    }

    /// <summary>
    /// Logs an denial audit message for a user setting.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="operation">The description of the operation.</param>
    /// <param name="settingsName">The setting name the user requested the operation on.</param>
    /// <param name="username">The username of the user.</param>
    /// <param name="origin">The origin of the request.</param>
    public static void LogOperationDenialAuditMessage(this ILogger logger, string operation, string settingsName, string username, string origin)
    {
        // This overload gives no reason for the denial. The five-argument overload appends
        // "because" followed by info.
        logger.LogInformation("{Audit} Denied {Operation} to {SettingsName}, as requested by {Username} at {Origin}.", AuditTag, operation, settingsName, username, origin);
    }

    // Denial auditing for service operation

    /// <summary>
    /// Logs an operation denial audit message.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="operation">The operation being performed.</param>
    /// <param name="username">The username of the user performing the operation.</param>
    /// <param name="origin">The origin of the operation.</param>
    /// <param name="info">Additional info.</param>
    public static void LogOperationDenialAuditMessage(this ILogger logger, string operation, string settingsName, string username, string origin, string info)
    {
        // Arguments bind to placeholders by position, not by name, so info fills the DenialCause
        // property. The argument order must stay in step with the placeholder order in the
        // template.
        logger.LogInformation("{Audit} Denied {Operation} to {SettingsName}, as requested by {Username} at {Origin} because {DenialCause}.", AuditTag, operation, settingsName, username, origin, info);
    }

    // Auditing for created entities

    /// <summary>
    /// Logs a successful audit message for a created entity.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="entityType">The kind of the created entity.</param>
    /// <param name="entityName">The name of the created entity.</param>
    /// <param name="username">The username of the user making the request.</param>
    /// <param name="origin">The origin of the request.</param>
    public static void LogCreatedEntityAuditMessage(this ILogger logger, string entityType, string entityName, string username, string origin)
    {
        // Only the entity name is quoted. The entity type sits unquoted at the start of the
        // sentence.
        logger.LogInformation("{Audit} {EntityType} '{EntityName}' has been successfully created by {UserName} at {Origin}.", AuditTag, entityType, entityName, username, origin);
    }

    /// <summary>
    /// Logs a denial audit message for an entity that could not be created.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="entityType">The kind of the entity.</param>
    /// <param name="username">The username of the user making the request.</param>
    /// <param name="origin">The origin of the request.</param>
    public static void LogCreatedEntityDenialAuditMessage(this ILogger logger, string entityType, string username, string origin)
    {
        logger.LogInformation("{Audit} Denied creation of {EntityType}, as requested by {UserName} at {Origin}.", AuditTag, entityType, username, origin);
    }

    #endregion
}
