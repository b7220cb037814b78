/*
 * Exercises the certificate endpoints of the shared AppService with admin and User tokens, using
 * certificates made in memory with System.Security.Cryptography. Uploads go as multipart forms
 * built by Form. Each test deletes what it added, and the web server certificate is set back to
 * Default RSA, because later tests in the App collection share the same store. One test also
 * builds a second CertificatesManager from the running service's container and initialises it, to
 * see what a fresh start loads from the files the running one wrote.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using AppService.Certificates;
using InternalTypes.Device;
using Microsoft.Extensions.DependencyInjection;

namespace AppService.Tests;

/// <summary>
/// The certificate store, the web server's certificate and the certificate authorities, on the
/// device folders and the nginx stand-in that stubs/install.sh sets up.
/// </summary>
[Collection(nameof(App))]
public class SecurityJobsTests(App app)
{
    /// <summary>
    /// The trailing slash lets each test append its sub-path: store, webserver or authorities.
    /// </summary>
    private const string Certificates = "app/v1/device/settings/certificates/";
    private readonly HttpClient admin = app.Client(app.AdminToken);

    [Fact]
    public async Task CertificateStoreAndWebServerCertificate()
    {
        // Before anything changes, Default RSA is in the store and serves the web server.
        Assert.Contains("Default RSA", (await admin.GetFromJsonAsync<string[]>(Certificates + "store"))!);
        Assert.Equal("Default RSA", await admin.GetFromJsonAsync<string>(Certificates + "webserver"));

        using var key = RSA.Create(2048);
        // NotBefore is a day back and NotAfter thirty days on, so the certificate is valid when
        // uploaded.
        using var certificate = new CertificateRequest("CN=jobs-test", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
        // name is a plain field, while certificate and key are file parts. The key is unencrypted
        // PKCS#8 PEM.
        var form = Form(("name", null, "jobs-test"), ("certificate", "jobs-test.crt", certificate.ExportCertificatePem()), ("key", "jobs-test.key", key.ExportPkcs8PrivateKeyPem()));
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PostAsync(Certificates + "store", form)).StatusCode);
        Assert.Contains("jobs-test", (await admin.GetFromJsonAsync<string[]>(Certificates + "store"))!);
        // Both PEM texts are trimmed, so a difference in trailing newlines does not fail the
        // comparison.
        Assert.Equal(certificate.ExportCertificatePem().Trim(), (await admin.GetStringAsync(Certificates + "store/jobs-test")).Trim());
        var status = await admin.GetFromJsonAsync<JsonElement>("app/v1/device/status/certificates/store/jobs-test");
        // Compared exactly with X509Certificate2.Thumbprint, so the status must report the
        // thumbprint in the same hex form and case.
        Assert.Equal(certificate.Thumbprint, status.GetProperty("thumbPrint").GetString());

        try
        {
            Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(Certificates + "webserver", "jobs-test")).StatusCode);
            Assert.Equal("jobs-test", await admin.GetFromJsonAsync<string>(Certificates + "webserver"));
            // The choice is checked in nginx's cert.conf on disk, so selecting a web server
            // certificate must rewrite that file.
            Assert.Contains("jobs-test", File.ReadAllText("/rw/config/nginx/cert.conf"));
            // A name that is not in the store gives 404.
            Assert.Equal(HttpStatusCode.NotFound, (await admin.PutAsJsonAsync(Certificates + "webserver", "none")).StatusCode);
        }
        finally
        {
            // Default RSA is put back even if an assert failed, and before the certificate the web
            // server pointed to is deleted below.
            Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(Certificates + "webserver", "Default RSA")).StatusCode);
        }

        // A form with unparseable certificate text and no name part is rejected with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsync(Certificates + "store", Form(("certificate", "c.crt", "not a certificate")))).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync(Certificates + "store/jobs-test")).StatusCode);
        Assert.DoesNotContain("jobs-test", (await admin.GetFromJsonAsync<string[]>(Certificates + "store"))!);
        // A User-role token gets 403 even for reading the store.
        Assert.Equal(HttpStatusCode.Forbidden, (await app.Client(app.UserToken).GetAsync(Certificates + "store")).StatusCode);
    }

    [Fact]
    public async Task ACertificateReplacedWithoutAKeyStillLoadsAtTheNextStart()
    {
        using var key = RSA.Create(2048);
        using var certificate = new CertificateRequest("CN=jobs-rekey", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
        using var otherKey = RSA.Create(2048);
        using var replacement = new CertificateRequest("CN=jobs-rekey", otherKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
        // The first upload carries a certificate and its key. The second, under the same name,
        // carries only a certificate made with a different key, so the stored key no longer
        // matches it.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PostAsync(Certificates + "store", Form(("name", null, "jobs-rekey"), ("certificate", "c.crt", certificate.ExportCertificatePem()), ("key", "c.key", key.ExportPkcs8PrivateKeyPem())))).StatusCode);
        try
        {
            Assert.Equal(HttpStatusCode.NoContent, (await admin.PostAsync(Certificates + "store", Form(("name", null, "jobs-rekey"), ("certificate", "c.crt", replacement.ExportCertificatePem())))).StatusCode);

            // ActivatorUtilities fills the constructor's parameters from the running service's
            // container, giving a second manager beside the running one; using disposes it.
            using var restarted = ActivatorUtilities.CreateInstance<CertificatesManager>(app.Service.Services);
            Assert.Equal(OperationOutcome.Success, await restarted.InitializeManagerAsync());
            // The new instance must have loaded the replacement, identified by its thumbprint,
            // despite the mismatched key.
            Assert.Equal(replacement.Thumbprint, restarted.Certificates["jobs-rekey"].ThumbPrint);
        }
        finally
        {
            // The delete sits in finally, so the name is free again after a failure too.
            Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync(Certificates + "store/jobs-rekey")).StatusCode);
        }
    }

    [Fact]
    public async Task CertificateAuthorities()
    {
        using var key = ECDsa.Create();
        var request = new CertificateRequest("CN=jobs-test-ca", key, HashAlgorithmName.SHA256);
        // Basic constraints: CA true, no path length limit (false, 0), marked critical.
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        using var authority = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));

        Assert.Equal(HttpStatusCode.NoContent, (await admin.PostAsync(Certificates + "authorities", Form(("name", null, "jobs-test-ca"), ("certificate", "ca.crt", authority.ExportCertificatePem())))).StatusCode);
        Assert.Contains("jobs-test-ca", (await admin.GetFromJsonAsync<string[]>(Certificates + "authorities"))!);
        // The thumbprint is searched for in the raw status text.
        Assert.Contains(authority.Thumbprint, await admin.GetStringAsync("app/v1/device/status/certificates/authorities"));
        // The same upload without a name part, while the name is already taken, is rejected with
        // 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsync(Certificates + "authorities", Form(("certificate", "ca.crt", authority.ExportCertificatePem())))).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync(Certificates + "authorities/jobs-test-ca")).StatusCode);
        Assert.DoesNotContain("jobs-test-ca", (await admin.GetFromJsonAsync<string[]>(Certificates + "authorities"))!);
    }

    /// <summary>
    /// Each tuple becomes one text part. A null FileName makes a plain form field; otherwise it
    /// becomes a file part with that file name.
    /// </summary>
    private static MultipartFormDataContent Form(params (string Name, string? FileName, string Value)[] parts)
    {
        var form = new MultipartFormDataContent();
        foreach (var (name, fileName, value) in parts)
        {
            if (fileName == null)
            {
                form.Add(new StringContent(value), name);
            }
            else
            {
                form.Add(new StringContent(value), name, fileName);
            }
        }

        return form;
    }
}
