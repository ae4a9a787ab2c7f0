// Issue 13: FeedbackSender posts its form to a listener on 127.0.0.1 and then shows the confirmation.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using LostInBardo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    public class FeedbackTests
    {
        /// <summary>
        /// A component added to an inactive object gets Awake and OnEnable only when the object is
        /// activated, so the sender first runs with every field already set through UnityHost.Set.
        /// </summary>
        private static FeedbackSender MakeSender(string url)
        {
            var go = new GameObject("Feedback");
            go.SetActive(false);
            var editor = new GameObject("Editor");
            var confirmation = new GameObject("Confirmation");
            var sender = go.AddComponent<FeedbackSender>();
            UnityHost.Set(sender, "_back", go.AddComponent<Image>());
            UnityHost.Set(sender, "_input", new GameObject("Input").AddComponent<InputField>());
            UnityHost.Set(sender, "_button", new GameObject("Send").AddComponent<Button>());
            UnityHost.Set(sender, "_editor", editor);
            UnityHost.Set(sender, "_confirmation", confirmation);
            UnityHost.Set(sender, "_url", url);
            go.SetActive(true);
            return sender;
        }

        private static HttpListener Listen(out string url)
        {
            // Port 0 lets the OS pick a free loopback port; the probe is stopped at once so
            // HttpListener can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            // HttpListener prefixes must end in a slash; the returned URL adds the path that the
            // theory later expects in the request line.
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            url = "http://127.0.0.1:" + port + "/newfeedback";
            return listener;
        }

        /// <summary>
        /// Serves exactly one request on a worker thread, so the test thread can keep stepping
        /// frames while the sender posts.
        /// </summary>
        private static Task<string> Receive(HttpListener listener)
        {
            return Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    body = reader.ReadToEnd();
                }
                // The result is the method and path, a newline, then the raw body, e.g. "POST
                // /newfeedback" followed by the form, which the test splits at the first newline.
                var path = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
                // Answering 200 and closing the response completes the request from the client's
                // side.
                context.Response.StatusCode = 200;
                context.Response.Close();
                return path + "\n" + body;
            });
        }

        /// <summary>
        /// Runs once with the version resource present and once without it.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task SendEmailPostsTheFormAndShowsTheConfirmation(bool versionKnown)
        {
            TestGame.Reset();
            Localisation.InitWithLocale(Locale.En);
            if (!versionKnown)
            {
                // A build without its version resource.
                UnityHost.ResourcesPath = Directory.CreateTempSubdirectory().FullName;
            }
            string url;
            using (var listener = Listen(out url))
            {
                var received = Receive(listener);
                var sender = MakeSender(url);
                var confirmation = UnityHost.Get<GameObject>(sender, "_confirmation");
                Assert.False(confirmation.activeSelf);

                UnityHost.Get<InputField>(sender, "_input").text = "The soup is too salty";
                sender.SendEmail();
                Assert.False(UnityHost.Get<GameObject>(sender, "_editor").activeSelf);
                Assert.False(UnityHost.Get<Button>(sender, "_button").enabled);

                // At most 500 frames with 10 ms sleeps, about five seconds of real time, give the
                // post time to complete; the loop stops as soon as the confirmation shows.
                for (var i = 0; i < 500 && !confirmation.activeSelf; i++)
                {
                    UnityHost.Frame();
                    Thread.Sleep(10);
                }
                Assert.True(confirmation.activeSelf);
                // A count of 2 splits only at the first newline, so newlines inside the body stay
                // in the second part.
                var lines = (await received.WaitAsync(TimeSpan.FromSeconds(5))).Split('\n', 2);
                Assert.Equal("POST /newfeedback", lines[0]);
                // The body is parsed as a URL-encoded form, so each field comes back decoded.
                var fields = HttpUtility.ParseQueryString(lines[1]);
                Assert.Equal("The soup is too salty", fields["feedback"]);
                Assert.Equal(versionKnown ? "1.0.1 2026-12-13" : "", fields["build"]);
                Assert.StartsWith(versionKnown ? "[Build:1.0.1 2026-12-13 OS:" : "[ OS:", fields["system"]);
                Assert.Contains("GameLng:En", fields["system"]);
                Assert.Contains("Resolution:" + Screen.width + "x" + Screen.height, fields["system"]);
                Assert.Equal("En", fields["gamelng"]);
                Assert.Equal(Application.systemLanguage.ToString(), fields["syslng"]);
                Assert.Equal(Screen.width.ToString(), fields["screenwidth"]);
                Assert.Equal(Screen.height.ToString(), fields["screenheight"]);
                Assert.Equal(Screen.fullScreen.ToString(), fields["fullScreen"]);
                Assert.Equal(Environment.OSVersion.ToString(), fields["os"]);
            }
        }

        [Fact]
        public void EmptyTextPostsNothing()
        {
            TestGame.Reset();
            string url;
            using (var listener = Listen(out url))
            {
                var received = Receive(listener);
                var sender = MakeSender(url);

                // Nothing was typed, so the input is empty.
                sender.SendEmail();
                for (var i = 0; i < 20; i++)
                {
                    UnityHost.Frame();
                    Thread.Sleep(10);
                }

                // The request task is still pending, so no request reached the listener; the
                // editor and button keep the state they had before the call.
                Assert.False(received.IsCompleted);
                Assert.False(UnityHost.Get<GameObject>(sender, "_confirmation").activeSelf);
                Assert.True(UnityHost.Get<GameObject>(sender, "_editor").activeSelf);
                Assert.True(UnityHost.Get<Button>(sender, "_button").enabled);
            }
        }
    }
}
