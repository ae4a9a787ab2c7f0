// Stand-in for the feedback web server that FeedbackSender posts its form to: listens on
// 127.0.0.1 (port from the first argument, default 3000), prints the fields of each
// POST /newfeedback and answers 200.
using System;
using System.IO;
using System.Net;
using System.Web;

var port = args.Length > 0 ? int.Parse(args[0]) : 3000;
var listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
listener.Start();
Console.WriteLine("Feedback server listening on http://127.0.0.1:" + port + "/newfeedback");

while (true)
{
    var context = listener.GetContext();
    var request = context.Request;
    if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/newfeedback")
    {
        string body;
        using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
        {
            body = reader.ReadToEnd();
        }
        var fields = HttpUtility.ParseQueryString(body);
        Console.WriteLine("Feedback received:");
        foreach (string key in fields)
        {
            Console.WriteLine("  " + key + ": " + fields[key]);
        }
        context.Response.StatusCode = 200;
    }
    else
    {
        context.Response.StatusCode = 404;
    }
    context.Response.Close();
}
