// Stand-in for the HTTP plug-in's request (HTTP.Request). Send goes over real HTTP with
// System.Net.Http off the game's thread; the finished response (or the exception) is handed back
// through the engine loop, so whatever waits on Send carries on on the game's thread. A url whose
// host is one of the code's server names goes where StandIns.HostSetting (MMAF_HOST) points it,
// with the original host in the Host header.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using StandIns;
using UnityEngine;

namespace HTTP
{
    public class Request
    {
        #region Fields

        private static readonly HttpClient Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        /// <summary>
        /// The wait when no timeout is set, the same as HttpClient's own.
        /// </summary>
        private const float DefaultTimeout = 100f;

        private string m_Method;
        private byte[] m_Body;
        private bool m_IsDone;

        #endregion Fields

        #region Constructors

        public Request(string method, string uri)
        {
            m_Method = method;
            this.uri = new Uri(uri);
            headers = new Headers();
        }

        /// <summary>
        /// A form request is a POST carrying the form's body and its headers (the content type).
        /// </summary>
        public Request(string uri, WWWForm form) : this("POST", uri)
        {
            m_Body = form.data;
            foreach (KeyValuePair<string, string> header in form.headers)
            {
                headers.Set(header.Key, header.Value);
            }
        }

        #endregion Constructors

        #region Properties

        public Uri uri { get; private set; }
        public Headers headers { get; private set; }

        /// <summary>
        /// Seconds; zero or less leaves the default of 100.
        /// </summary>
        public float timeout { get; set; }

        public Response response { get; private set; }
        public Exception exception { get; private set; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Starts the request and returns the wait for it: a coroutine that yields it goes on at the
        /// frame after the response (or the exception) is in.
        /// </summary>
        public IEnumerator Send()
        {
            m_IsDone = false;
            HttpRequestMessage message = BuildMessage();
            float seconds = timeout > 0 ? timeout : DefaultTimeout;
            System.Threading.Tasks.Task.Run(() => SendAsync(message, seconds));
            return Wait();
        }

        #endregion Public Methods

        #region Private Methods

        private HttpRequestMessage BuildMessage()
        {
            Uri target = HostSetting.Resolve(uri.AbsoluteUri, out string originalHost);
            var message = new HttpRequestMessage(new HttpMethod(m_Method), target);
            if (target.Host != originalHost)
            {
                message.Headers.Host = originalHost;
            }

            if (m_Body != null)
            {
                message.Content = new ByteArrayContent(m_Body);
            }

            foreach (KeyValuePair<string, List<string>> header in headers.All)
            {
                foreach (string value in header.Value)
                {
                    if (!message.Headers.TryAddWithoutValidation(header.Key, value) && message.Content != null)
                    {
                        message.Content.Headers.TryAddWithoutValidation(header.Key, value);
                    }
                }
            }
            return message;
        }

        private async System.Threading.Tasks.Task SendAsync(HttpRequestMessage message, float seconds)
        {
            Response received = null;
            Exception failed = null;
            using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(seconds)))
            {
                try
                {
                    using (HttpResponseMessage reply = await Client.SendAsync(message, cancel.Token))
                    {
                        received = new Response();
                        received.status = (int)reply.StatusCode;
                        received.message = reply.ReasonPhrase;
                        foreach (KeyValuePair<string, IEnumerable<string>> header in reply.Headers)
                        {
                            foreach (string value in header.Value)
                            {
                                received.headers.Add(header.Key, value);
                            }
                        }
                        foreach (KeyValuePair<string, IEnumerable<string>> header in reply.Content.Headers)
                        {
                            foreach (string value in header.Value)
                            {
                                received.headers.Add(header.Key, value);
                            }
                        }
                        received.Text = await reply.Content.ReadAsStringAsync(cancel.Token);
                    }
                }
                catch (OperationCanceledException) when (cancel.IsCancellationRequested)
                {
                    received = null;
                    failed = new TimeoutException("No response from " + uri + " within " + seconds + " s");
                }
                catch (HttpRequestException e) when (e.InnerException is SocketException)
                {
                    received = null;
                    failed = e.InnerException;
                }
                catch (Exception e)
                {
                    received = null;
                    failed = e;
                }
            }
            message.Dispose();

            EngineLoop.Post(() =>
            {
                response = received;
                exception = failed;
                m_IsDone = true;
            });
        }

        private IEnumerator Wait()
        {
            while (!m_IsDone)
            {
                yield return null;
            }
        }

        #endregion Private Methods
    }
}
