using System.Net;
using AppService.Managers;
using InternalTypes.Device;
using KeepAlive.Interfaces;
using Microsoft.Extensions.Logging;


namespace AppService.Connection
{

	public class RxKeepAliveProcessor : IRxKeepAliveProcessor
	{
		/// <summary>
		/// Only a TaskCanceledException counts toward this limit; any other failure marks the
		/// connection lost at once. With 3, two timeouts retry and the third gives up, so one
		/// expiry can block for about three intervals.
		/// </summary>
		private const int MaxFailure = 3;
		private readonly ILogger logger;
		/// <summary>
		/// The key is the token pair, so one connection token with two keep-alive tokens gets two
		/// separate entries.
		/// </summary>
		private readonly IKeepAliveManager<(string connectionToken, string keepAliveToken), RxKeepAliveInfo> keepAliveManager;


		public RxKeepAliveProcessor(ILoggerFactory loggerFactory, IKeepAliveManager<(string connectionToken, string keepAliveToken), RxKeepAliveInfo> keepAliveManager)
		{
			this.logger = loggerFactory.CreateLogger<TxKeepAliveProcessor>();
			this.keepAliveManager = keepAliveManager;
		}


		public OperationOutcome AddKeepAlive(string connectionToken, string keepAliveToken, string transmitterAddress, string transmitterHostname, TimeSpan timerInterval, IRxKeepAliveProcessor.ConnectionLostHandler handler)
		{
			(string connectionToken, string keepAliveToken) connIds = (connectionToken: connectionToken, keepAliveToken: keepAliveToken);
			// The interval is stored so that each expiry can use it as the request timeout.
			var info = new RxKeepAliveInfo(TransmitterAddress: transmitterAddress, TransmitterHostname: transmitterHostname, Interval: timerInterval, Handler: handler);
			// The first check runs one full interval after registration, not immediately. A false
			// from the manager is reported as UnexpectedError.
			return keepAliveManager.StartKeepAlive(connIds, info, KeepAliveExpiredHandler, dueTime: timerInterval, timerInterval) ? OperationOutcome.Success : OperationOutcome.UnexpectedError;
		}


		public OperationOutcome RemoveKeepAlive(string connectionToken, string keepAliveToken)
		{
			(string connectionToken, string keepAliveToken) connIds = (connectionToken: connectionToken, keepAliveToken: keepAliveToken);
			// A false from StopKeepAlive is reported as no entry for this token pair.
			return keepAliveManager.StopKeepAlive(connIds) ? OperationOutcome.Success : OperationOutcome.ConnectionAssociationNotFound;
		}

		/// <summary>
		/// This method is called when the internal "alive" timer expires and we need to check with the TX to see if the connection is still alive.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="info"></param>
		private void KeepAliveExpiredHandler((string connectionToken, string keepAliveToken) id, RxKeepAliveInfo info)
		{
			// Stays false when the pulse reports IsAlive true, and then the handler is not
			// invoked.
			bool connectionLost = false;

			// The handler and client are created and disposed on every expiry, so no connection is
			// reused between pulses.
			using var handler = new SocketsHttpHandler();
			handler.SslOptions = new System.Net.Security.SslClientAuthenticationOptions
			{
				RemoteCertificateValidationCallback = delegate { return true; },
			};
			using var httpClient = new HttpClient(handler);
			// Make sure we are finished before the timer has expired again so that we don't overlap
			httpClient.Timeout = info.Interval;
			var pClient = new PrivateService.Clients.Client(httpClient) { BaseUrl = $"https://{info.TransmitterAddress}/private" };
			var keepAliveReq = new PrivateService.Clients.ConnectionContract
			{
				KeepAliveToken = id.keepAliveToken
			};
			bool apiFailure;
			// Counts timeouts within this one expiry only and starts again at zero on the next
			// timer callback.
			int currentAttempt = 0;
			do
			{
				// Reset on each pass so that only a timeout below the limit causes another pulse.
				apiFailure = false;
				try
				{
					// The purpose of this block is to pulse the connection so that we keep it alive.  If we can pulse the connection that is all
					//  we need to do.  On the other hand if we fail we need to respond to alleviate the stress on the receiver (in the case of the
					//  receiver failing).
					var pulseResult = pClient.PulseConnectionHeartbeatAsync(id.connectionToken, keepAliveReq).Result;
					// if isAlive is returned false, it means that we had lost contact with the connection at some point so we need to callback
					//  to the receiver with a connection lost.
					if (pulseResult.IsAlive == false)
					{
						connectionLost = true;
						this.logger.LogWarning("Unit {TxIP} using hostname {Hostname} returned that connection token {ConnectionToken} was found and valid but no longer alive.",
							info.TransmitterAddress, info.TransmitterHostname, id.connectionToken);
					}
				}
				catch (Exception ex)
				{
					// WE HAVE TO BE BACKWARD COMPATIBLE WITH VERSION BEFORE 3.5 WHEN A SINGLE EXCEPTION DROPPED OFF ASYNC/AWAIT OF CREATE CONNECTION
					// FLATTEN EXCEPTIONS INTO EXCEPTION LIST FROM 10/15/2024
					List<Exception> exceptionList = ex is AggregateException aggEx ? aggEx.Flatten().InnerExceptions.ToList() : [ex];
					// Every flattened exception is examined. Once any of them sets connectionLost
					// the loop ends, even if a timeout in the same list asked for a retry.
					foreach (var innerEx in exceptionList)
					{
						if (innerEx is PrivateService.Clients.ApiException<PrivateService.Controllers.ErrorResponseStatus> apiException)
						{
							// this means there was a connection failure
							connectionLost = true;
							if (apiException.StatusCode == (int)HttpStatusCode.NotFound)
							{
								this.logger.LogWarning("Unit {TxIP} using hostname {Hostname} returned that connection token {ConnectionToken} was not found.",
									info.TransmitterAddress, info.TransmitterHostname, id.connectionToken);
							}
							else
							{
								this.logger.LogWarning("Unit {TxIP} using hostname {Hostname} returned that connection token {ConnectionToken} is no longer found or valid with the following reason: {ErrorDescription}",
									info.TransmitterAddress, info.TransmitterHostname, id.connectionToken, apiException.Message);
							}
						}
						else if (innerEx is TaskCanceledException)
						{
							// This usually indicates a timeout from the HttpClient: https://stackoverflow.com/questions/36182843/how-to-catch-a-httpclient-timeout
							currentAttempt++;
							this.logger.LogInformation("Failed attempt #{KeepAliveAttempt} to contact unit {TxIP} using hostname {Hostname} for connection token {ConnectionToken}.",
								currentAttempt, info.TransmitterAddress, info.TransmitterHostname, id.connectionToken);

							// if this is the last failed attempt, we want to stop retrying
							if (currentAttempt >= MaxFailure)
							{
								connectionLost = true;
								this.logger.LogWarning("Unit {TxIP} using hostname {Hostname} for connection token {ConnectionToken} is considered lost.",
									info.TransmitterAddress, info.TransmitterHostname, id.connectionToken);
							}
							// otherwise retry, it's possible that while the transmitter is doing diagnostics that it will respond a bit late so we shouldn't
							//  declare connection lost until we are sure.
							else
							{
								// Retry immediately with the same request. No delay is added
								// because each attempt already waits up to a full interval.
								apiFailure = true;
							}
						}
						else if (innerEx is HttpRequestException httpReqEx)
						{
							// this is most likely a certificate issue if the inner exception is an AuthenticationException
							if (httpReqEx.InnerException is System.Security.Authentication.AuthenticationException)
							{
								connectionLost = true;
								this.logger.LogWarning(innerEx, "Contact unit {TxIP} using hostname {Hostname} for connection token {ConnectionToken} failed due to a SSL handshake error.",
									info.TransmitterAddress, info.TransmitterHostname, id.connectionToken);
							}
							else
							{
								connectionLost = true;
								this.logger.LogWarning(innerEx, "Contact unit {TxIP} using hostname {Hostname} for connection token {ConnectionToken} failed for an unexpected reason.",
									info.TransmitterAddress, info.TransmitterHostname, id.connectionToken);
							}
						}
						else
						{
							connectionLost = true;
							this.logger.LogWarning(innerEx, "Contact unit {TxIP} using hostname {Hostname} for connection token {ConnectionToken} failed for an unexpected reason.",
								info.TransmitterAddress, info.TransmitterHostname, id.connectionToken);
						}
					}
				}
			} while (apiFailure && (connectionLost == false));

			// if the connection was lost, we need to callback to the receiver so it can take appropriate action (namely a close).  Or else we just silently
			//  leave the connection up since all is well.
			if (connectionLost)
			{
				// Invoked at most once per expiry, and only after retries have finished.
				info.Handler.Invoke(id.connectionToken, id.keepAliveToken);
			}
		}


	}
}
