/*
 * Network status dispatcher priorities: NetworkChange is 0 and NetworkStatusUpdate is 1.
 */
namespace AppService.Managers;

public enum NetworkStatusPriority
{
    NetworkChange,

    NetworkStatusUpdate
}
