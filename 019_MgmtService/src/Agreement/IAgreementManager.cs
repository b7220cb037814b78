/*
 * Exposes whether the agreement is accepted and a call that records acceptance and reports
 * success.
 */
namespace MgmtService.Agreement
{
    public interface IAgreementManager
    {
        bool IsUserAgreementAccepted { get; }
        bool MarkLicenseAgreementAsAccepted();
    }
}
