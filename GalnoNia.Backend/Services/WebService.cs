using Avalonia.Threading;
using Hypocrite.Core;
using Hypocrite.Core.Container;
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Interfaces;
using Hypocrite.Core.Logging.Interfaces;
using GalnoNia.Backend.Services.Events;
using GalnoNia.Backend.Services.Requests;
using Prism.Events;
using GalnoNia.Backend.Services.Interfaces;
using System;
using System.Net;
using System.Net.Http;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace GalnoNia.Backend.Services;

/// <summary>
/// Sends requests through one shared HttpClient and tracks connectivity. While offline, a 5-second
/// timer re-checks the connection.
/// </summary>
public class WebService : IWebService
{
    private readonly object _connectionLock = new();
    private readonly HttpClient _httpClient;

    [Injection]
    private IEventAggregator EventAggregator { get; set; }

    [Injection]
    private ILoggingService LoggingService { get; set; }

    [Injection]
    private IWindowProgressService ProgressService { get; set; }

    private bool _hasInternetConnection;

    private DispatcherTimer _dispatcherTimer;

    public bool HasInternetConnection
    {
        get => _hasInternetConnection;
        set
        {
            // Raises the event only on an actual change, so repeated checks with the same result
            // stay silent.
            if (_hasInternetConnection != value)
            {
                _hasInternetConnection = value;
                RaiseInternetConnectionChanged(value);
            }
        }
    }

    public WebService()
    {
        var httpHandler = GetHttpHandler(true);
        _httpClient = new HttpClient(httpHandler);

        _dispatcherTimer = new DispatcherTimer();
        _dispatcherTimer.Tick += DispatcherTimer_Tick;
        _dispatcherTimer.Interval = new TimeSpan(0, 0, 5);
    }

    public async Task<RequestResult> ExecuteRequestTaskAsync(BaseRequest request,
        bool force = false)
    {
        bool connection;
        lock (_connectionLock)
        {
            connection = HasInternetConnection;
        }

        // Runs before the offline rejection, so polling starts even when this request is refused.
        CheckForRunningDispatcher();

        // if we dont have internet connection and the request is not forcing executing
        if (!connection && !force)
            return new RequestResult(false, null, HttpStatusCode.GatewayTimeout);

        var result = await request.Execute(LoggingService, _httpClient);
        // A failed request re-checks connectivity; going offline starts polling on the next
        // request.
        if (!result.IsExecutedNormally)
            await CheckInternetConnection();

        return result;
    }

    public void SetToken(string token)
    {
        // Default headers apply to every request on the shared client. Removing first leaves
        // exactly one Authorization value.
        if (_httpClient.DefaultRequestHeaders.Contains("Authorization"))
            _httpClient.DefaultRequestHeaders.Remove("Authorization");

        _httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {token}");
    }

    public void ResetToken()
    {
        if (_httpClient.DefaultRequestHeaders.Contains("Authorization"))
            _httpClient.DefaultRequestHeaders.Remove("Authorization");
    }

    public async Task<bool> CheckInternetConnection()
    {
        var request = new CheckConnectionRequest();

        var checkResult = await request.Execute(LoggingService, _httpClient);

        var isConnected = checkResult.IsExecutedNormally;

        lock (_connectionLock)
        {
            HasInternetConnection = isConnected;
        }

        return isConnected;
    }

    private void RaiseInternetConnectionChanged(bool isConnected)
    {
        // Posted, not invoked: the state is set under _connectionLock, which the UI thread may be
        // waiting for.
        Dispatcher.UIThread.Post(() =>
            EventAggregator.GetEvent<InternetConnectionChangedEvent>().Publish(isConnected));
    }

    /// <summary>
    ///     Method for initializing/starting or stopping/disabling <see cref="_dispatcherTimer" />
    /// </summary>
    private void CheckForRunningDispatcher()
    {
        /* if we dont have connection and timer not enabled -> add a waiter and start dispatcher,
          if connection is back and timer is enabled -> remove the waiter and stop dispatcher  */
        if (!HasInternetConnection &&
            !_dispatcherTimer.IsEnabled)
        {
            // Waiters are added and removed together with starting and stopping the timer, so the
            // count stays balanced.
            ProgressService.AddWaiter();

            _dispatcherTimer.Start();
        }
        else if (HasInternetConnection &&
                 _dispatcherTimer.IsEnabled)
        {
            ProgressService.RemoveWaiter();

            _dispatcherTimer.Stop();
        }
    }

    private async void DispatcherTimer_Tick(object sender, EventArgs e)
    {
        await CheckInternetConnection();
    }

    private static HttpMessageHandler GetHttpHandler(bool sctHandler)
    {
        // Only IPv4 connections are made, and no proxy is used. SslProtocols.None lets the
        // operating system choose the TLS version.
        return sctHandler
            ? new SocketsHttpHandler
            {
                ConnectCallback = async (context, cancellationToken) =>
                {
                    // Use DNS to look up the IPv4 address of the target host.
                    var entry = await Dns.GetHostEntryAsync(context.DnsEndPoint.Host);
                    // A host with only IPv6 addresses fails here with an exception.
                    var ipV4Address =
                        entry.AddressList.FirstOrDefault(i => i.AddressFamily ==
                                                              AddressFamily.InterNetwork,
                            null);

                    if (ipV4Address == null)
                        throw new Exception("No IP4 address for " +
                                            context.DnsEndPoint.Host);

                    // Open the connection to the selected IP address.
                    var tcp = new TcpClient();
                    await tcp.ConnectAsync(ipV4Address, context.DnsEndPoint.Port,
                        cancellationToken);

                    // Return a stream to the connection.
                    return tcp.GetStream();
                },
                Proxy = null,
                UseProxy = false,
                SslOptions = new SslClientAuthenticationOptions
                {
                    CertificateRevocationCheckMode = X509RevocationMode.NoCheck,
                    EnabledSslProtocols = SslProtocols.None
                }
            }
            : new HttpClientHandler
            {
                ClientCertificateOptions = ClientCertificateOption.Manual,
                MaxConnectionsPerServer = 10,
                Proxy = null, UseProxy = false
            };
    }
}
