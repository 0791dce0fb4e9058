/*
 * Sets a per-request timeout in milliseconds on each WebRequest, keeping the default when TimeOut
 * is zero or less.
 */
namespace Client.Infrastructure;

using System;
using System.Net;

public class WebClientWithTimeout : WebClient
{
    public int TimeOut { get; set; }

    protected override WebRequest GetWebRequest(Uri address)
    {
        WebRequest w = base.GetWebRequest(address);
        if (TimeOut > 0)
            w.Timeout = TimeOut;
        return w;
    }
}
