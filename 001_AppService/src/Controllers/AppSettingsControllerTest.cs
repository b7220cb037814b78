/*
 * Unit tests for AppSettingsController. The constructor builds one controller over NSubstitute
 * substitutes for its adapters, logger, hub context and cache server, plus a real AppCache and a
 * DefaultHttpContext that both the accessor and the ControllerContext return. Each Fact sets a
 * return value on the video-settings or certificates substitute, awaits one controller action, and
 * checks the result type, status code and LocalErrorResponseStatus body. The EDID tests fix how
 * connector ids, empty files and null files are answered. The certificate tests drive the outcome
 * switch through Success (204), NotPresent (404) and several outcomes that fall to its default
 * branch (500).
 */
using System;
using System.IO;
using AppCacheSharedData;
using AppCacheSharedData.Data;
using AppService.Controllers.Attributes;
using InternalTypes.Device;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using NSubstitute;
using SignalRLib;
using Xunit;

namespace AppService.Controllers
{
    /// <summary>
    /// xUnit creates a new instance of this class for every test, so each test gets its own
    /// controller and substitutes and cannot see return values configured by another test.
    /// </summary>
    public class AppSettingsControllerTest
    {
        /// <summary>
        /// Tests configure the controller's adapter fields through this instance, so a substitute
        /// set up here is the same object the action under test calls.
        /// </summary>
        private readonly AppService.Controllers.AppSettingsController appSettingsControllerEndpoints;

        public AppSettingsControllerTest()
        {
            // The accessor is a substitute, and its HttpContext is pointed at the real
            // DefaultHttpContext below so code that reads the context through the accessor gets
            // working request and connection objects.
            IHttpContextAccessor httpContextAccessor = Substitute.For<IHttpContextAccessor>();

            DefaultHttpContext httpContext = new DefaultHttpContext();
            // An empty, non-null body means code that reads the request stream finds zero bytes
            // instead of a null reference.
            httpContext.Request.Body = Stream.Null;
            // DefaultHttpContext leaves RemoteIpAddress null, so a loopback address is set for any
            // code that reads the caller's address.
            httpContext.Connection.RemoteIpAddress = new System.Net.IPAddress(new byte[] { 127, 0, 0, 1 });

            // The same httpContext is also assigned to ControllerContext below, so the accessor
            // and the controller's own HttpContext see one object.
            httpContextAccessor.HttpContext.Returns(httpContext);

            IHubContext<AppCacheHub, IAppCacheHubEvents> hubContext = Substitute.For<IHubContext<AppCacheHub, IAppCacheHubEvents>>();

            IHddsDeviceAdapter deviceAdapter = Substitute.For<IHddsDeviceAdapter>();
            IVideoSettingsAdapter videoSettingsAdapter = Substitute.For<IVideoSettingsAdapter>();
            ICertificatesAdapter certificatesAdapter = Substitute.For<ICertificatesAdapter>();
            IEdidManagementAdapter edidManagementAdapter = Substitute.For<IEdidManagementAdapter>();
            IMhlDeviceAdapter mhlDeviceAdapter = Substitute.For<IMhlDeviceAdapter>();
            IAudioStreamInputSourceAdapter audioStreamInputSourceAdapter = Substitute.For<IAudioStreamInputSourceAdapter>();
            IHotkeysAdapter hotkeysAdapter = Substitute.For<IHotkeysAdapter>();
            ILogger<AppService.Controllers.AppSettingsController> logger = Substitute.For<ILogger<AppService.Controllers.AppSettingsController>>();
            IAppCacheServer appCacheServer = Substitute.For<IAppCacheServer>();
            // AppCache is a real instance, not a substitute, so the controller works against its
            // actual behaviour.
            AppCache appCache = new AppCache();
            // The device adapter reports Rx as its operational mode, so every test runs the
            // controller as it behaves on an Rx device.
            deviceAdapter.OperationalModeSettings.Returns(OperationalMode.Rx);

            // Only ControllerContext.HttpContext is filled in by the object initializer; other
            // controller context values keep their defaults.
            this.appSettingsControllerEndpoints =
                new AppService.Controllers.AppSettingsController(
                    httpContextAccessor,
                    hubContext,
                    deviceAdapter,
                    videoSettingsAdapter,
                    certificatesAdapter,
                    edidManagementAdapter,
                    mhlDeviceAdapter,
                    audioStreamInputSourceAdapter,
                    hotkeysAdapter,
                    logger,
                    appCacheServer,
                    appCache)
                {
                    ControllerContext =
                        {
                            HttpContext = httpContext
                        }
                };
        }

        [Fact]
        public async void SetEdidOverride_ContextNull()
        {
            int port = 0;
            long fileSize = 0;
            string fileName = string.Empty;
            System.IO.MemoryStream readStream = new System.IO.MemoryStream();
            // FormFile takes the stream, then an offset, a length, a name and a file name, so port
            // sets the read offset and fileSize the length; with 0 and 0 this is an empty file
            // over an empty stream.
            IFormFile fileBody = new FormFile(readStream, port, fileSize, fileName, fileName);
            var httpRequest = Substitute.For<HttpRequest>();

            var httpContext = Substitute.For<HttpContext>();
            httpContext.Request.Body = Stream.Null;
            httpRequest.Body = Stream.Null;

            this.appSettingsControllerEndpoints.videoSettingsAdapter.SetEdidOverride(1, Stream.Null);
            // NSubstitute matches arguments by equality, so Success is returned only for connector
            // 1 with Stream.Null; other arguments get the substitute's default value.
            this.appSettingsControllerEndpoints.videoSettingsAdapter.SetEdidOverride(1, Stream.Null).Returns(OperationOutcome.Success);

            // Connector 1 with an empty file is expected to be accepted.
            var actionResult = await this.appSettingsControllerEndpoints.SetEdidOverride(1, fileBody);

            // Assert.IsType matches the exact runtime type, so the action must return a plain
            // StatusCodeResult carrying 204.
            var result = Assert.IsType<StatusCodeResult>(actionResult);
            Assert.Equal(204, result.StatusCode);
        }

        [Fact]
        public async void SetEdidOverride_InvalidParameter()
        {
            int port = 1;
            int fileSize = 0;
            string fileName = string.Empty;
            System.IO.MemoryStream readStream = new System.IO.MemoryStream();
            // Here port is 1, so the form file starts one byte into an empty stream with length 0.
            IFormFile fileBody = new FormFile(readStream, port, fileSize, fileName, fileName);
            var httpRequest = Substitute.For<HttpRequest>();

            var httpContext = Substitute.For<HttpContext>();
            httpContext.Request.Body = Stream.Null;
            httpRequest.Body = Stream.Null;

            this.appSettingsControllerEndpoints.videoSettingsAdapter.SetEdidOverride(0, Stream.Null);
            this.appSettingsControllerEndpoints.videoSettingsAdapter.SetEdidOverride(1, Stream.Null).Returns(OperationOutcome.Success);

            // Connector 0 is the case under test; the expected reply rejects the id before
            // anything about the file matters.
            var actionResult = await this.appSettingsControllerEndpoints.SetEdidOverride(0, fileBody);

            var result = Assert.IsType<BadRequestObjectResult>(actionResult);
            LocalErrorResponseStatus response = Assert.IsType<LocalErrorResponseStatus>(result.Value);
            Assert.Equal(ErrorCause.ParameterInvalid, response.ErrorCause);
            // The message embeds the rejected id, so it reads "id 0" for connector 0.
            Assert.Equal("The video connector id 0 is not defined.", response.Message);
        }

        [Fact]
        public async void SetEdidOverride_EmptyBody()
        {
            int port = 0;
            long fileSize = 0;
            string fileName = string.Empty;
            // FormFile only stores its arguments, so it can be built over a null stream; the
            // action below is called with a null file instead.
            Assert.NotNull(new FormFile(null, port, fileSize, fileName, fileName));

            this.appSettingsControllerEndpoints.videoSettingsAdapter.SetEdidOverride(1, Stream.Null);
            this.appSettingsControllerEndpoints.videoSettingsAdapter.SetEdidOverride(1, Stream.Null).Returns(OperationOutcome.Success);

            // Passing a null file, not an empty one, is what selects the MalformedBody reply
            // checked below.
            var actionResult = await this.appSettingsControllerEndpoints.SetEdidOverride(1, null);

            var result = Assert.IsType<BadRequestObjectResult>(actionResult);
            LocalErrorResponseStatus response = Assert.IsType<LocalErrorResponseStatus>(result.Value);
            // MalformedBody is expected here, in contrast to ParameterInvalid for connector 0,
            // because connector 1 is valid and only the file is missing.
            Assert.Equal(ErrorCause.MalformedBody, response.ErrorCause);
            Assert.Equal("Request body was empty or couldn't be parsed.", response.Message);
        }

        [Fact]
        public async void SetEdidOverride_FailedSetEdid()
        {
            int port = 0;
            // fileSize equals the 16 bytes in the array below, so the form file covers the whole
            // buffer.
            int fileSize = 16;
            string fileName = string.Empty;
            
            Stream originalInput = new MemoryStream(new byte[] { 1, 2, 3, 4, 64, 32, 0x83, 0x89, 0xEC, 0xFD, 0x9E, 0xAC, 0xFD, 0xC3, 0xD3, 0xA3 });
            // Offset 0 and length 16 make the form file expose exactly the array's content.
            IFormFile fileBody = new FormFile(originalInput, port, fileSize, fileName, fileName);
            var httpRequest = Substitute.For<HttpRequest>();

            var httpContext = Substitute.For<HttpContext>();
            httpContext.Request.Body = Stream.Null;
            httpRequest.Body = Stream.Null;

            this.appSettingsControllerEndpoints.videoSettingsAdapter.SetEdidOverride(0, Stream.Null);
            this.appSettingsControllerEndpoints.videoSettingsAdapter.SetEdidOverride(1, Stream.Null).Returns(OperationOutcome.Success);

            // Even with a 16-byte file, connector 0 gets the same ParameterInvalid reply as the
            // empty-file case, so the connector check decides the result.
            var actionResult = await this.appSettingsControllerEndpoints.SetEdidOverride(0, fileBody);

            var result = Assert.IsType<BadRequestObjectResult>(actionResult);
            LocalErrorResponseStatus response = Assert.IsType<LocalErrorResponseStatus>(result.Value);
            Assert.Equal(ErrorCause.ParameterInvalid, response.ErrorCause);
            Assert.Equal("The video connector id 0 is not defined.", response.Message);
        }
        
        [Fact]
        public async void SetEdidOverride_FailedDeviceFailedToSetEdid()
        {
            int port = 0;
            int fileSize = 16;
            string fileName = string.Empty;
            
            // Same 16-byte buffer and length as the previous test; only the name of the test
            // differs in intent.
            Stream originalInput = new MemoryStream(new byte[] { 1, 2, 3, 4, 64, 32, 0x83, 0x89, 0xEC, 0xFD, 0x9E, 0xAC, 0xFD, 0xC3, 0xD3, 0xA3 });
            IFormFile fileBody = new FormFile(originalInput, port, fileSize, fileName, fileName);
            var httpRequest = Substitute.For<HttpRequest>();

            var httpContext = Substitute.For<HttpContext>();
            httpContext.Request.Body = Stream.Null;
            httpRequest.Body = Stream.Null;

            this.appSettingsControllerEndpoints.videoSettingsAdapter.SetEdidOverride(0, Stream.Null);
            this.appSettingsControllerEndpoints.videoSettingsAdapter.SetEdidOverride(1, Stream.Null).Returns(OperationOutcome.Success);

            // The adapter was not configured for connector 0, and the expected reply is again the
            // connector-id rejection.
            var actionResult = await this.appSettingsControllerEndpoints.SetEdidOverride(0, fileBody);

            var result = Assert.IsType<BadRequestObjectResult>(actionResult);
            LocalErrorResponseStatus response = Assert.IsType<LocalErrorResponseStatus>(result.Value);
            Assert.Equal(ErrorCause.ParameterInvalid, response.ErrorCause);
            Assert.Equal("The video connector id 0 is not defined.", response.Message);
        }

        [Fact]
        public async void SetEdidOverride_Success()
        {
            int port = 0;
            int fileSize = 16;
            string fileName = string.Empty;
            
            Stream originalInput = new MemoryStream(new byte[] { 1, 2, 3, 4, 64, 32, 0x83, 0x89, 0xEC, 0xFD, 0x9E, 0xAC, 0xFD, 0xC3, 0xD3, 0xA3 });
            // Offset 0 and length 16 expose the whole buffer, matching the earlier 16-byte tests.
            IFormFile fileBody = new FormFile(originalInput, port, fileSize, fileName, fileName);
            var httpRequest = Substitute.For<HttpRequest>();

            var httpContext = Substitute.For<HttpContext>();
            httpContext.Request.Body = Stream.Null;
            httpRequest.Body = Stream.Null;

            this.appSettingsControllerEndpoints.videoSettingsAdapter.SetEdidOverride(0, Stream.Null);
            this.appSettingsControllerEndpoints.videoSettingsAdapter.SetEdidOverride(1, Stream.Null).Returns(OperationOutcome.Success);

            var actionResult = await this.appSettingsControllerEndpoints.SetEdidOverride(0, fileBody);

            // For connector 0 this test expects BadRequest with ParameterInvalid, the same outcome
            // as the other connector-0 EDID tests.
            var result = Assert.IsType<BadRequestObjectResult>(actionResult);
            LocalErrorResponseStatus response = Assert.IsType<LocalErrorResponseStatus>(result.Value);
            Assert.Equal(ErrorCause.ParameterInvalid, response.ErrorCause);
            Assert.Equal("The video connector id 0 is not defined.", response.Message);
        }

        [Fact]
        public async void DeleteEdidOverride_InvalidConnectorId()
        {
            // Success is configured only for connector 1, while the action is called with 0.
            this.appSettingsControllerEndpoints.videoSettingsAdapter.DeleteEdidOverride(1).Returns(OperationOutcome.Success);

            var actionResult = await this.appSettingsControllerEndpoints.DeleteEdidOverride(0);

            var result = Assert.IsType<BadRequestObjectResult>(actionResult);
            LocalErrorResponseStatus response = Assert.IsType<LocalErrorResponseStatus>(result.Value);
            Assert.Equal(ErrorCause.ParameterInvalid, response.ErrorCause);
            Assert.Equal("The video connector id 0 is not defined.", response.Message);
        }

        [Fact]
        public async void DeleteEdidOverride_Success()
        {
            // Here the adapter is set to succeed for connector 0, yet the expected reply is still
            // the connector-id rejection, so the outcome does not depend on what the adapter
            // returns for that id.
            this.appSettingsControllerEndpoints.videoSettingsAdapter.DeleteEdidOverride(0).Returns(OperationOutcome.Success);

            var actionResult = await this.appSettingsControllerEndpoints.DeleteEdidOverride(0);

            var result = Assert.IsType<BadRequestObjectResult>(actionResult);
            LocalErrorResponseStatus response = Assert.IsType<LocalErrorResponseStatus>(result.Value);
            Assert.Equal(ErrorCause.ParameterInvalid, response.ErrorCause);
            Assert.Equal("The video connector id 0 is not defined.", response.Message);
        }

        [Fact]
        public async void DeleteEdidOverride_FailedOperation()
        {
            // The adapter returns Failure for connector 0; the assertions below expect the id
            // rejection rather than any reply built from that outcome.
            this.appSettingsControllerEndpoints.videoSettingsAdapter.DeleteEdidOverride(0).Returns(OperationOutcome.Failure);

            var actionResult = await this.appSettingsControllerEndpoints.DeleteEdidOverride(0);

            var result = Assert.IsType<BadRequestObjectResult>(actionResult);
            LocalErrorResponseStatus response = Assert.IsType<LocalErrorResponseStatus>(result.Value);
            Assert.Equal(ErrorCause.ParameterInvalid, response.ErrorCause);
            Assert.Equal("The video connector id 0 is not defined.", response.Message);
        }
        
        [Fact]
        public async void DeleteEdidOverride_FailedEdidNotFound()
        {
            // Same setup and expectation as the previous test: Failure from the adapter,
            // ParameterInvalid reply for connector 0.
            this.appSettingsControllerEndpoints.videoSettingsAdapter.DeleteEdidOverride(0).Returns(OperationOutcome.Failure);

            var actionResult = await this.appSettingsControllerEndpoints.DeleteEdidOverride(0);

            var result = Assert.IsType<BadRequestObjectResult>(actionResult);
            LocalErrorResponseStatus response = Assert.IsType<LocalErrorResponseStatus>(result.Value);
            Assert.Equal(ErrorCause.ParameterInvalid, response.ErrorCause);
            Assert.Equal("The video connector id 0 is not defined.", response.Message);
        }

        [Fact]
        public async void DeleteCertificateAuthority_SuccessWhenStatusCodeCkBadParameters()
        {
            // Arg.Any<string>() makes the substitute return this outcome for any certificate name,
            // so the name passed below only has to be a string.
            this.appSettingsControllerEndpoints.certificatesAdapter.RemoveCertificateAuthorityAsync(Arg.Any<string>()).Returns(OperationOutcome.Success);

            var actionResult = await this.appSettingsControllerEndpoints.DeleteCertificateAuthority("hello_world.example.com.crt");

            // The Success branch returns this.NoContent(), so the result must be exactly
            // NoContentResult (status 204).
            var result = Assert.IsType<NoContentResult>(actionResult);
        }

        [Fact]
        public async void DeleteCertificateAuthority_FailureWhenCertificateWasNotFound()
        {
            this.appSettingsControllerEndpoints.certificatesAdapter.RemoveCertificateAuthorityAsync(Arg.Any<string>()).Returns(OperationOutcome.NotPresent);

            var actionResult = await this.appSettingsControllerEndpoints.DeleteCertificateAuthority("hello_world.example.com.crt");
            
            // this.StatusCode(404, value) yields an ObjectResult, so its type, its StatusCode and
            // its Value are checked separately.
            var result = Assert.IsType<ObjectResult>(actionResult);
            LocalErrorResponseStatus status = Assert.IsType<LocalErrorResponseStatus>(result.Value);
            Assert.Equal(404, result.StatusCode);
            Assert.Equal("The specified certificate name was not found on the device.", status.Message);
            // The controller casts the outcome to ErrorCause when building the body, so the cause
            // carries the same underlying value as OperationOutcome.NotPresent.
            Assert.Equal(OperationOutcome.NotPresent, status.ErrorCause);
        }
        
        [Fact]
        public async void DeleteCertificateAuthority_FailureWhenStatusCodeCkBadParameters()
        {
            // BadParameters is neither Success nor NotPresent, so the controller's switch takes
            // its default branch.
            this.appSettingsControllerEndpoints.certificatesAdapter.RemoveCertificateAuthorityAsync(Arg.Any<string>()).Returns(OperationOutcome.BadParameters);

            var actionResult = await this.appSettingsControllerEndpoints.DeleteCertificateAuthority("hello_world.example.com.crt");

            var result = Assert.IsType<ObjectResult>(actionResult);
            LocalErrorResponseStatus status = Assert.IsType<LocalErrorResponseStatus>(result.Value);
            // The default branch always answers 500 with one fixed message, whatever the outcome
            // was; only ErrorCause differs between these tests.
            Assert.Equal(500, result.StatusCode);
            Assert.Equal("Failed to remove the certificate from the certificate authority list.", status.Message);
            // The default branch passes the outcome itself through the ErrorCause cast, which is
            // how the body keeps the exact outcome that failed.
            Assert.Equal(OperationOutcome.BadParameters, status.ErrorCause);
        }
        
        [Fact]
        public async void DeleteCertificateAuthority_FailureWhenStatusCodeCkBadRequest()
        {
            // BadRequest from the adapter still maps to a server error here, because the switch
            // has no case for it and it reaches the default branch.
            this.appSettingsControllerEndpoints.certificatesAdapter.RemoveCertificateAuthorityAsync(Arg.Any<string>()).Returns(OperationOutcome.BadRequest);

            var actionResult = await this.appSettingsControllerEndpoints.DeleteCertificateAuthority("hello_world.example.com.crt");

            var result = Assert.IsType<ObjectResult>(actionResult);
            LocalErrorResponseStatus status = Assert.IsType<LocalErrorResponseStatus>(result.Value);
            Assert.Equal(500, result.StatusCode);
            Assert.Equal("Failed to remove the certificate from the certificate authority list.", status.Message);
            Assert.Equal(OperationOutcome.BadRequest, status.ErrorCause);
        }
        
        [Fact]
        public async void DeleteCertificateAuthority_FailureWhenStatusCodeCkFailure()
        {
            // Failure also reaches the default branch, giving status 500 with the outcome carried
            // in ErrorCause.
            this.appSettingsControllerEndpoints.certificatesAdapter.RemoveCertificateAuthorityAsync(Arg.Any<string>()).Returns(OperationOutcome.Failure);

            var actionResult = await this.appSettingsControllerEndpoints.DeleteCertificateAuthority("hello_world.example.com.crt");
            var result = Assert.IsType<ObjectResult>(actionResult);
            LocalErrorResponseStatus status = Assert.IsType<LocalErrorResponseStatus>(result.Value);
            Assert.Equal(500, result.StatusCode);
            Assert.Equal("Failed to remove the certificate from the certificate authority list.", status.Message);
            Assert.Equal(OperationOutcome.Failure, status.ErrorCause);
        }

        [Fact]
        public async void DeleteCertificateAuthority_FailureWhenStatusCodeCkFailureInvalidAction()
        {
            // FailureInvalidAction is the last outcome checked; like the others that are not
            // Success or NotPresent, it is answered with 500.
            this.appSettingsControllerEndpoints.certificatesAdapter.RemoveCertificateAuthorityAsync(Arg.Any<string>()).Returns(OperationOutcome.FailureInvalidAction);

            var actionResult = await this.appSettingsControllerEndpoints.DeleteCertificateAuthority("hello_world.example.com.crt");

            var result = Assert.IsType<ObjectResult>(actionResult);
            LocalErrorResponseStatus status = Assert.IsType<LocalErrorResponseStatus>(result.Value);
            Assert.Equal(500, result.StatusCode);
            Assert.Equal("Failed to remove the certificate from the certificate authority list.", status.Message);
            // Checking ErrorCause here confirms that the cast keeps FailureInvalidAction distinct
            // from the other default-branch outcomes.
            Assert.Equal(OperationOutcome.FailureInvalidAction, status.ErrorCause);
        }
    }
}
